/*
 * Checks the Al3D pose helpers on 7-element poses: translation, three rotation angles in degrees,
 * and a type code in the last slot. Poses must survive the trip to a 4x4 homogeneous matrix and
 * back, and composing a pose with its inverse must give the zero pose. Converting between rotation
 * types must keep the same matrix, and transforming points must rotate them and then translate
 * them. Wrong-sized or null arrays must make the methods return false.
 */
using System.Collections.Generic;
using _3DTech;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class Al3DTests
    {
        /// <summary>
        /// Compares element by element to a number of decimal places, because angles recovered from
        /// a matrix carry rounding.
        /// </summary>
        static void Near(double[] expected, double[] actual, int precision = 6)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], precision);
        }

        /// <summary>
        /// The cases with ry at plus or minus 90 sit at gimbal lock, where the other two angles are
        /// not unique. With rz 0 the test still expects the original angles back for both type
        /// codes 0 and 2.
        /// </summary>
        [Theory]
        [InlineData(0, 30, 40)]
        [InlineData(2, 30, 40)]
        [InlineData(0, 90, 0)]
        [InlineData(0, -90, 0)]
        [InlineData(2, 90, 0)]
        [InlineData(2, -90, 0)]
        public void PoseToMatrixAndBack(int type, double ry, double rz)
        {
            double[] pose = { 10, -5, 3, 20, ry, rz, type };
            Assert.True(Al3D.PoseToHomMat3d(pose, out double[,] hom));
            // The translation must land in the last column, and the bottom row must be 0 0 0 1.
            Assert.Equal(new double[] { 10, -5, 3, 0, 0, 0, 1 }, new[] { hom[0, 3], hom[1, 3], hom[2, 3], hom[3, 0], hom[3, 1], hom[3, 2], hom[3, 3] });
            Assert.True(Al3D.HomMat3dToPose(hom, out double[] back, type));
            Near(pose, back);
            // A 3x3 array is not a homogeneous 4x4 matrix, so conversion must fail.
            Assert.False(Al3D.HomMat3dToPose(new double[3, 3], out _));
        }

        [Fact]
        public void ComposeWithInverseGivesIdentity()
        {
            double[] pose = { 10, -5, 3, 20, 30, 40, 0 };
            Assert.True(Al3D.PoseInverse(pose, out double[] inverse));
            Assert.True(Al3D.PoseCompose(pose, inverse, out double[] identity));
            // Composing the pose with its own inverse must give zero translation, zero angles and
            // type 0.
            Near(new double[] { 0, 0, 0, 0, 0, 0, 0 }, identity);
            Assert.False(Al3D.PoseCompose(pose, new double[6], out _));
            Assert.False(Al3D.PoseCompose(null, pose, out _));
        }

        [Fact]
        public void ConvertPoseTypeThereAndBack()
        {
            double[] pose = { 1, 2, 3, 20, 30, 40, 0 };
            Assert.True(Al3D.ConvertPoseType(pose, out double[] xyz, 2));
            Assert.Equal(2, xyz[6]);
            // The first angle must change after conversion to type 2 while the matrices below stay
            // equal. So the type changes how the angles are read, not the rotation they describe.
            Assert.NotEqual(pose[3], xyz[3], 3);
            Al3D.PoseToHomMat3d(pose, out double[,] a);
            Al3D.PoseToHomMat3d(xyz, out double[,] b);
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    Assert.Equal(a[i, j], b[i, j], 9);
            Assert.True(Al3D.ConvertPoseType(xyz, out double[] back, 0));
            Near(pose, back);
            Assert.False(Al3D.ConvertPoseType(new double[6], out _));
        }

        [Fact]
        public void PoseTransPoints3dMovesPoints()
        {
            List<KPoint3DF> points = new List<KPoint3DF> { new KPoint3DF(1, 0, 0), new KPoint3DF(0, 0, 2) };
            // Rotating 90 degrees about z sends (1,0,0) to (0,1,0), and the translation (1,2,3)
            // then gives (1,3,3). (0,0,2) lies on the z axis, so it only moves to (1,2,5).
            Assert.True(Al3D.PoseTransPoints3d(new double[] { 1, 2, 3, 0, 0, 90, 0 }, points, out List<KPoint3DF> moved));
            Assert.Equal(1, moved[0].X, 5);
            Assert.Equal(3, moved[0].Y, 5);
            Assert.Equal(3, moved[0].Z, 5);
            Assert.Equal(1, moved[1].X, 5);
            Assert.Equal(2, moved[1].Y, 5);
            Assert.Equal(5, moved[1].Z, 5);
        }
    }
}
