/*
 * Runs Metrology.FindCircle and Metrology.FindLine end to end on drawn shapes. The first is a disc
 * of radius 100 at (200,210), searched from a guess 5 pixels off in each axis and in radius. The
 * second is a straight edge of slope 0.3, searched with the segment given either way round. The
 * fitted geometry must land within a pixel, with one result flag per caliper: all true on success,
 * all false when nothing is found.
 */
using System;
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
            // 36 calipers around the guessed circle must give 36 result flags.
            Assert.True(Metrology.FindCircle(Disc(), new Point2f(195, 205), 95, 40, 5, 1, 20, Translation.All, Selection.Strongest, 36, 0.7,
                out Point2f centre, out double radius, out List<bool> results));
            // The double tolerance lets the centre and radius be off by up to one pixel.
            Assert.Equal(200, centre.X, 1.0);
            Assert.Equal(210, centre.Y, 1.0);
            Assert.Equal(100, radius, 1.0);
            Assert.Equal(36, results.Count);
            Assert.All(results, Assert.True);
        }

        [Fact]
        public void FindCircleFailsWithoutFittingEdges()
        {
            // With Translation.Positive no caliper is expected to find the disc's edge, so the fit
            // fails and every flag is false. A black image must fail the same way.
            Assert.False(Metrology.FindCircle(Disc(), new Point2f(195, 205), 95, 40, 5, 1, 20, Translation.Positive, Selection.Strongest, 36, 0.7,
                out _, out _, out List<bool> results));
            Assert.All(results, Assert.False);
            Mat plain = new Mat(400, 400, MatType.CV_8UC1, Scalar.All(0));
            Assert.False(Metrology.FindCircle(plain, new Point2f(195, 205), 95, 40, 5, 1, 20, Translation.All, Selection.Strongest, 36, 0.7,
                out _, out _, out results));
            Assert.All(results, Assert.False);
        }

        // White below the edge through (0, 100) and (300, 190).
        static Mat Slant()
        {
            Mat image = new Mat(300, 300, MatType.CV_8UC1, Scalar.All(0));
            Cv2.FillPoly(image, new[] { new[] { new Point(0, 100), new Point(300, 190), new Point(300, 300), new Point(0, 300) } }, Scalar.All(255));
            return image;
        }

        /// <summary>
        /// Distance from p to the line y = 0.3x + 100 through (0,100) and (300,190), computed as
        /// |0.3x − y + 100| / √(0.3² + 1).
        /// </summary>
        static double DistanceToEdge(Point2f p)
        {
            return Math.Abs(0.3 * p.X - p.Y + 100) / Math.Sqrt(1.09);
        }

        [Fact]
        public void FindLineMeasuresSlantedEdge()
        {
            Point2f start = new Point2f(50, 110), end = new Point2f(250, 180);
            Assert.True(Metrology.FindLine(Slant(), start, end, 40, 5, 1, 20, Translation.All, Selection.Strongest, 10, 0.7,
                out Point2f lineStart, out Point2f lineEnd, out List<bool> results));
            Assert.InRange(DistanceToEdge(lineStart), 0, 1);
            Assert.InRange(DistanceToEdge(lineEnd), 0, 1);
            // The found ends must sit within a pixel of the feet of the given start and end on the
            // true edge, not just anywhere on it.
            Assert.InRange(Metrology.GetPPDistance(lineStart, Metrology.GetFootPoint(start, new Point2f(0, 100), new Point2f(300, 190))), 0, 1);
            Assert.InRange(Metrology.GetPPDistance(lineEnd, Metrology.GetFootPoint(end, new Point2f(0, 100), new Point2f(300, 190))), 0, 1);
            Assert.Equal(10, results.Count);
            Assert.All(results, Assert.True);

            // Passing the segment reversed must give the same edge with its two ends swapped.
            Assert.True(Metrology.FindLine(Slant(), end, start, 40, 5, 1, 20, Translation.All, Selection.Strongest, 10, 0.7,
                out Point2f backStart, out Point2f backEnd, out _));
            Assert.InRange(Metrology.GetPPDistance(backStart, lineEnd), 0, 1);
            Assert.InRange(Metrology.GetPPDistance(backEnd, lineStart), 0, 1);
        }

        [Fact]
        public void FindLineFailsOnPlainImage()
        {
            Mat plain = new Mat(300, 300, MatType.CV_8UC1, Scalar.All(128));
            Assert.False(Metrology.FindLine(plain, new Point2f(50, 110), new Point2f(250, 180), 40, 5, 1, 20, Translation.All, Selection.Strongest, 10, 0.7,
                out Point2f lineStart, out Point2f lineEnd, out List<bool> results));
            // On a flat image no caliper finds an edge, so the ends stay at (0,0) and all 10 flags
            // are false.
            Assert.Equal(new Point2f(0, 0), lineStart);
            Assert.Equal(new Point2f(0, 0), lineEnd);
            Assert.Equal(10, results.Count);
            Assert.All(results, Assert.False);
        }
    }
}
