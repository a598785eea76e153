/*
 * Pins down the plane-geometry helpers of Metrology with hand-checked points. It covers distances,
 * midpoints, perpendicular feet, segment crossing, line intersection and signed angles, and
 * point-to-line distances. It also covers segment ends from a centre and angle, the angle of a
 * vector with the x axis, and evenly spaced points along a line and around a circle. Angles are in
 * degrees except in GetPhiOfLineAxisX, which gives radians.
 */
using System;
using System.Collections.Generic;
using OpenCvSharp;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void DistanceMidpointAndFootPoint()
        {
            Assert.Equal(5, Metrology.GetPPDistance(new Point2f(0, 0), new Point2f(3, 4)), 6);
            Assert.Equal(new Point2f(2, 4), Metrology.GetPPCenter(new Point2f(1, 2), new Point2f(3, 6)));
            // The foot of (1,5) on the x axis is (1,0). The foot of (0,2) on the line y = x is
            // (1,1).
            Assert.Equal(new Point2f(1, 0), Metrology.GetFootPoint(new Point2f(1, 5), new Point2f(0, 0), new Point2f(2, 0)));
            Point2f foot = Metrology.GetFootPoint(new Point2f(0, 2), new Point2f(0, 0), new Point2f(2, 2));
            Assert.Equal(1, foot.X, 5);
            Assert.Equal(1, foot.Y, 5);
        }

        [Fact]
        public void SegmentsCrossOnlyWhereBothReach()
        {
            // The first two pairs cross inside both segments. The vertical piece at x 3 lies past
            // the end of (0,0)-(2,0). The segment (0,0)-(1,1) stops short of x + y = 3, which it
            // would meet at (1.5,1.5). The last pair is parallel.
            Assert.True(Metrology.SegmentLineIntersection(new Point2f(0, 0), new Point2f(2, 2), new Point2f(0, 2), new Point2f(2, 0)));
            Assert.True(Metrology.SegmentLineIntersection(new Point2f(0, 0), new Point2f(2, 0), new Point2f(1, -1), new Point2f(1, 1)));
            Assert.False(Metrology.SegmentLineIntersection(new Point2f(0, 0), new Point2f(2, 0), new Point2f(3, -1), new Point2f(3, 1)));
            Assert.False(Metrology.SegmentLineIntersection(new Point2f(0, 0), new Point2f(1, 1), new Point2f(0, 3), new Point2f(3, 0)));
            Assert.False(Metrology.SegmentLineIntersection(new Point2f(0, 0), new Point2f(2, 2), new Point2f(0, 1), new Point2f(2, 3)));
        }

        [Fact]
        public void IntersectionAndAngleOfLines()
        {
            Assert.Equal(new Point2f(1, 1), Metrology.GetIntersectionOfLines(new Point2f(0, 0), new Point2f(2, 2), new Point2f(0, 2), new Point2f(2, 0)));
            // The vertical line x = 3 must work in either argument order. The parallel lines y = x
            // and y = x + 1 are expected to give (-1,-1).
            Assert.Equal(new Point2f(3, 3), Metrology.GetIntersectionOfLines(new Point2f(3, 0), new Point2f(3, 5), new Point2f(0, 0), new Point2f(1, 1)));
            Assert.Equal(new Point2f(3, 3), Metrology.GetIntersectionOfLines(new Point2f(0, 0), new Point2f(1, 1), new Point2f(3, 0), new Point2f(3, 5)));
            Assert.Equal(new Point2f(-1, -1), Metrology.GetIntersectionOfLines(new Point2f(0, 0), new Point2f(1, 1), new Point2f(0, 1), new Point2f(1, 2)));
            // The result is the first line's angle minus the second's: 45 − (−45) = 90, 45 − 0 =
            // 45, 90 − 45 = 45 and 45 − 90 = −45. Parallel lines give 0.
            Assert.Equal(90, Metrology.GetIntersectAngleOfLines(new Point2f(0, 0), new Point2f(2, 2), new Point2f(0, 2), new Point2f(2, 0)), 6);
            Assert.Equal(45, Metrology.GetIntersectAngleOfLines(new Point2f(0, 0), new Point2f(1, 1), new Point2f(0, 0), new Point2f(1, 0)), 6);
            Assert.Equal(0, Metrology.GetIntersectAngleOfLines(new Point2f(0, 0), new Point2f(1, 1), new Point2f(0, 1), new Point2f(1, 2)));
            Assert.Equal(45, Metrology.GetIntersectAngleOfLines(new Point2f(0, 0), new Point2f(0, 1), new Point2f(0, 0), new Point2f(1, 1)), 6);
            Assert.Equal(-45, Metrology.GetIntersectAngleOfLines(new Point2f(0, 0), new Point2f(1, 1), new Point2f(0, 0), new Point2f(0, 1)), 6);
            // The line through (1,1) and (0,0) gives 45. GetPhiOfLineAxisX gives the same slope in
            // radians, π/4.
            Assert.Equal(45, Metrology.GetAngleOfLineAxisX(new Point2f(1, 1), new Point2f(0, 0)), 6);
            Assert.Equal(Math.PI / 4, Metrology.GetPhiOfLineAxisX(new Point2f(0, 0), new Point2f(1, 1)), 6);
        }

        [Fact]
        public void PointToLineDistance()
        {
            // The overload with two numbers takes slope 1 and intercept 0, the line y = x. For
            // (0,5) that gives |0 − 5 + 0| / √2.
            Assert.Equal(5 / Math.Sqrt(2), Metrology.GetPointToLineDistance(new Point2f(0, 5), 1, 0), 6);
            Assert.Equal(3, Metrology.GetPointToLineDistance(new Point2f(4, 5), new Point2f(0, 2), new Point2f(6, 2)), 6);
            Assert.Equal(3, Metrology.GetPointToLineDistance(new Point2f(5, 3), new Point2f(2, 0), new Point2f(2, 10)), 6);
        }

        [Fact]
        public void EndPointsAndAngleWithX()
        {
            // From centre (5,5) at 90 degrees with length 4, the ends lie 2 either side, at (5,3)
            // and (5,7). So the length is the full span.
            Metrology.GetEndPointsOfLine(new Point2f(5, 5), 90, 4, out Point2f start, out Point2f end);
            Assert.Equal(5, start.X, 5);
            Assert.Equal(3, start.Y, 5);
            Assert.Equal(5, end.X, 5);
            Assert.Equal(7, end.Y, 5);

            // The angle is signed like atan2. (1,1) gives 45, (−1,−1) gives −135, and a vector
            // pointing down the y axis gives −90. Two equal points give −1.
            Assert.Equal(45, Metrology.GetAngleVecWithX(new Point2f(0, 0), new Point2f(1, 1)), 5);
            Assert.Equal(-135, Metrology.GetAngleVecWithX(new Point2f(0, 0), new Point2f(-1, -1)), 5);
            Assert.Equal(90, Metrology.GetAngleVecWithX(new Point2f(0, 0), new Point2f(0, 3)));
            Assert.Equal(-90, Metrology.GetAngleVecWithX(new Point2f(0, 3), new Point2f(0, 0)));
            Assert.Equal(-1, Metrology.GetAngleVecWithX(new Point2f(2, 2), new Point2f(2, 2)));
        }

        [Fact]
        public void EquinoxPointsOfLineAndCircle()
        {
            // Four points split (0,0)-(10,0) into pieces 2.5 long and sit at their middles: 1.25,
            // 3.75, 6.25 and 8.75. A count of 0 gives no points.
            Metrology.GetEquinoxPointsOfLine(new Point2f(0, 0), new Point2f(10, 0), 4, out List<Point2f> linePoints);
            Assert.Equal(new[] { new Point2f(1.25f, 0), new Point2f(3.75f, 0), new Point2f(6.25f, 0), new Point2f(8.75f, 0) }, linePoints);
            Metrology.GetEquinoxPointsOfLine(new Point2f(0, 0), new Point2f(10, 0), 0, out linePoints);
            Assert.Empty(linePoints);

            // Four points start at angle 0 and step 90 degrees, with 270 reported as −90. Each
            // point is the centre plus radius·(cos, sin). A count of 2 gives no angles and no
            // points.
            Metrology.GetEquinoxPointsOfCircle(new Point2f(10, 20), 5, 4, out List<double> angles, out List<Point2f> circlePoints);
            Assert.Equal(new double[] { 0, 90, 180, -90 }, angles);
            Point2f[] expected = { new Point2f(15, 20), new Point2f(10, 25), new Point2f(5, 20), new Point2f(10, 15) };
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(expected[i].X, circlePoints[i].X, 4);
                Assert.Equal(expected[i].Y, circlePoints[i].Y, 4);
            }
            Metrology.GetEquinoxPointsOfCircle(new Point2f(10, 20), 5, 2, out angles, out circlePoints);
            Assert.Empty(angles);
            Assert.Empty(circlePoints);
        }
    }
}
