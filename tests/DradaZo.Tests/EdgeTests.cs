/*
 * Exercises the two 1D edge finders, Metrology.FindEdgePts and MeasurePos.FindEdgesPts, on
 * synthetic step images with a caliper centred at (50,50). They must report edges at the right
 * columns for each polarity and selection mode, and smooth away a thin line. They must also fail
 * on empty or flat images and work when the caliper is turned vertical.
 */
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class EdgeTests
    {
        // Black left of x = 40, a bright band (200) up to x = 60, then mid grey (120): a strong rising
        // edge near x = 40 and a weaker falling one near x = 60.
        static Mat Steps()
        {
            Mat image = new Mat(100, 100, MatType.CV_8UC1, Scalar.All(0));
            image[new Rect(40, 0, 20, 100)].SetTo(Scalar.All(200));
            image[new Rect(60, 0, 40, 100)].SetTo(Scalar.All(120));
            return image;
        }

        /// <summary>
        /// Runs one of the two finders with the same caliper and returns only the x values. Every
        /// edge must lie on the caliper's centre row, within one pixel of y 50.
        /// </summary>
        static float[] Xs(Translation translation, Selection select, bool measurePoint)
        {
            List<Point2f> pts;
            if (measurePoint)
                Assert.True(Metrology.FindEdgePts(Steps(), new Point2f(50, 50), 60, 10, 0, 1, 30, translation, select, out pts));
            else
                Assert.True(MeasurePos.FindEdgesPts(Steps(), new Point2f(50, 50), 60, 10, 0, 1, 30, translation, select, out pts, out _));
            Assert.All(pts, p => Assert.InRange(p.Y, 49, 51));
            return pts.Select(p => p.X).ToArray();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EdgesFollowTranslationAndSelection(bool measurePoint)
        {
            float[] all = Xs(Translation.All, Selection.All, measurePoint);
            Assert.All(all, x => Assert.True(x >= 38 && x <= 41 || x > 58 && x < 61));
            Assert.Contains(all, x => x < 41);
            Assert.Contains(all, x => x > 58);
            // Translation.Positive keeps only the dark-to-bright step near x 40, and Negative only
            // the bright-to-grey step near x 60.
            Assert.All(Xs(Translation.Positive, Selection.All, measurePoint), x => Assert.InRange(x, 38, 41));
            Assert.All(Xs(Translation.Negative, Selection.All, measurePoint), x => Assert.InRange(x, 58, 61));
            // First and Last must match the two ends of the list that Selection.All returned.
            Assert.Equal(new[] { all.First() }, Xs(Translation.All, Selection.First, measurePoint));
            Assert.Equal(new[] { all.Last() }, Xs(Translation.All, Selection.Last, measurePoint));
            // Strongest must pick the rise of 200 at x 40 over the fall of 80 at x 60, and Weakest
            // the other one.
            Assert.InRange(Assert.Single(Xs(Translation.All, Selection.Strongest, measurePoint)), 38, 41);
            Assert.InRange(Assert.Single(Xs(Translation.All, Selection.Weakest, measurePoint)), 58, 61);
        }

        [Fact]
        public void MeasurePointPlacesEdgeBetweenPixels()
        {
            // Metrology.FindEdgePts puts each edge on the pixel boundary. That is 39.5, between
            // column 39 (0) and column 40 (200), and 59.5, between columns 59 and 60.
            Assert.Equal(new[] { 39.5f, 59.5f }, Xs(Translation.All, Selection.All, true));
        }

        [Fact]
        public void FindEdgesPtsSmoothsAlongTheCaliper()
        {
            // A one-pixel line (+60) at x = 20 is noise beside the step (+100) at x = 60.
            Mat image = new Mat(60, 100, MatType.CV_8UC1, Scalar.All(50));
            image[new Rect(60, 0, 40, 60)].SetTo(Scalar.All(150));
            image[new Rect(20, 0, 1, 60)].SetTo(Scalar.All(110));
            // Smoothing with sigma 2 must weaken the one-pixel line at x 20 below the threshold
            // while the wide step still passes. Selection.First therefore lands near x 60, not at
            // x 20.
            Assert.True(MeasurePos.FindEdgesPts(image, new Point2f(50, 30), 80, 10, 0, 2, 30, Translation.All, Selection.First, out List<Point2f> pts, out _));
            Assert.InRange(Assert.Single(pts).X, 57, 61);
        }

        [Fact]
        public void EmptyImageOrNoEdgeGivesFalse()
        {
            // An empty Mat and a flat grey image must both make each method return false.
            Assert.False(MeasurePos.FindEdgesPts(new Mat(), new Point2f(50, 50), 60, 10, 0, 1, 30, Translation.All, Selection.All, out _, out _));
            Assert.False(MeasurePos.MeasurePoint(new Mat(), new Point2f(50, 50), 60, 10, 0, 1, 30, Translation.All, Selection.All, out _, out _));
            Mat plain = new Mat(100, 100, MatType.CV_8UC1, Scalar.All(90));
            Assert.False(MeasurePos.FindEdgesPts(plain, new Point2f(50, 50), 60, 10, 0, 1, 30, Translation.All, Selection.All, out _, out _));
            Assert.False(MeasurePos.MeasurePoint(plain, new Point2f(50, 50), 60, 10, 0, 1, 30, Translation.All, Selection.All, out _, out _));
        }

        /// <summary>
        /// Angles 90 and -90 turn the caliper vertical. The centres at y 300 and 320 lie on either
        /// side of the edge at y 310, so the edge must be found whichever side the centre is on and
        /// whichever way the caliper points.
        /// </summary>
        [Theory]
        [InlineData(300, 90)]
        [InlineData(320, -90)]
        public void VerticalCaliperFindsHorizontalEdge(float centreY, double angle)
        {
            Mat image = new Mat(400, 400, MatType.CV_8UC1, Scalar.All(0));
            image[new Rect(0, 310, 400, 90)].SetTo(Scalar.All(255));
            Assert.True(MeasurePos.FindEdgesPts(image, new Point2f(200, centreY), 40, 5, angle, 1, 20, Translation.All, Selection.Strongest, out List<Point2f> pts, out _));
            Point2f edge = Assert.Single(pts);
            // The edge must stay on the caliper's centre column, x 200.
            Assert.Equal(200, edge.X, 3);
            Assert.InRange(edge.Y, 309, 311);
        }
    }
}
