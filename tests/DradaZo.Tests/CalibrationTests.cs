/*
 * Checks that VectorAngleToRigidXY builds a row-major 3x3 rigid transform that rotates by the
 * angle in degrees and then translates. With angle 90 and offset (10,20), the point (1,0) maps to
 * (10,21).
 */
using System.Collections.Generic;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class CalibrationTests
    {
        [Fact]
        public void VectorAngleToRigidXYRotatesThenTranslates()
        {
            Calibration.VectorAngleToRigidXY(10, 20, 90, out List<double> h);
            double[] expected = { 0, -1, 10, 1, 0, 20, 0, 0, 1 };
            Assert.Equal(9, h.Count);
            for (int i = 0; i < 9; i++)
                Assert.Equal(expected[i], h[i], 9);
            Assert.Equal(10, h[0] * 1 + h[1] * 0 + h[2], 9);
            Assert.Equal(21, h[3] * 1 + h[4] * 0 + h[5], 9);
        }
    }
}
