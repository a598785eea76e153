using System.Collections.Generic;
using OpenCvSharp;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class MeasureTests
    {
        static Mat Disc()
        {
            Mat image = new Mat(400, 400, MatType.CV_8UC1, Scalar.All(0));
            Cv2.Circle(image, new Point(200, 210), 100, Scalar.All(255), -1);
            return image;
        }

        [Fact]
        public void FindCircleMeasuresDrawnCircle()
        {
            Assert.True(Metrology.FindCircle(Disc(), new Point2f(195, 205), 95, 40, 5, 1, 20, Translation.All, Selection.Strongest, 36, 0.7,
                out Point2f centre, out double radius, out List<bool> results));
            Assert.Equal(200, centre.X, 1.0);
            Assert.Equal(210, centre.Y, 1.0);
            Assert.Equal(100, radius, 1.0);
            Assert.Equal(36, results.Count);
            Assert.All(results, Assert.True);
        }

        [Fact]
        public void FindCircleFailsWithoutFittingEdges()
        {
            Assert.False(Metrology.FindCircle(Disc(), new Point2f(195, 205), 95, 40, 5, 1, 20, Translation.Positive, Selection.Strongest, 36, 0.7,
                out _, out _, out List<bool> results));
            Assert.All(results, Assert.False);
            Mat plain = new Mat(400, 400, MatType.CV_8UC1, Scalar.All(0));
            Assert.False(Metrology.FindCircle(plain, new Point2f(195, 205), 95, 40, 5, 1, 20, Translation.All, Selection.Strongest, 36, 0.7,
                out _, out _, out results));
            Assert.All(results, Assert.False);
        }
    }
}
