/*
 * Tests Utility's angle conversions and drawing helpers. Each drawing test paints white onto a
 * fresh 100x100 single-channel black image, then checks chosen pixels. At<byte> takes the row (y)
 * first, then the column (x).
 */
using System;
using OpenCvSharp;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// A new zeroed image on each call keeps tests from sharing pixels.
        /// </summary>
        static Mat Black()
        {
            return new Mat(100, 100, MatType.CV_8UC1, Scalar.All(0));
        }

        [Fact]
        public void DegreesAndRadians()
        {
            Assert.Equal(180, Utility.ToDeg(Math.PI), 9);
            Assert.Equal(Math.PI / 2, Utility.ToRad(90), 9);
        }

        [Fact]
        public void ArrowHeadSitsBehindTheTip()
        {
            Mat right = Black();
            // The horizontal arrow's head is length 20, so pixels lit at column 82 above and below
            // the shaft show barbs behind the tip. Dark columns 93–99 show nothing past the tip.
            Utility.DrawArrow(ref right, new Point2d(10, 50), new Point2d(90, 50), 20, Scalar.All(255));
            Assert.True(right.At<byte>(50, 50) > 0);
            Assert.True(right.At<byte>(46, 82) > 0);
            Assert.True(right.At<byte>(54, 82) > 0);
            Assert.Equal(0, Cv2.CountNonZero(right[new Rect(93, 0, 7, 100)]));

            Mat left = Black();
            Utility.DrawArrow(ref left, new Point2d(90, 50), new Point2d(10, 50), 20, Scalar.All(255));
            Assert.True(left.At<byte>(46, 18) > 0);
            Assert.True(left.At<byte>(54, 18) > 0);
            Assert.Equal(0, Cv2.CountNonZero(left[new Rect(0, 0, 7, 100)]));

            // An empty Mat must stay empty after the call.
            Mat empty = new Mat();
            Utility.DrawArrow(ref empty, new Point2d(0, 0), new Point2d(5, 5), 4, Scalar.All(255));
            Assert.True(empty.Empty());
        }

        [Fact]
        public void CrossAndRectangleDrawOnTheirOutline()
        {
            Mat cross = Black();
            // Lit at ±20 columns and ±10 rows, but dark at (50,25) and (20,50).
            Utility.DrawCross(ref cross, new Point2d(50, 50), 0, 40, Scalar.All(255));
            Assert.True(cross.At<byte>(50, 50) > 0);
            Assert.True(cross.At<byte>(40, 30) > 0);
            Assert.True(cross.At<byte>(60, 70) > 0);
            Assert.True(cross.At<byte>(60, 30) > 0);
            Assert.True(cross.At<byte>(40, 70) > 0);
            Assert.Equal(0, cross.At<byte>(50, 25));
            Assert.Equal(0, cross.At<byte>(20, 50));

            Mat rect = Black();
            // An unrotated 40x20 box has edges at rows 40 and 60 and columns 30 and 70. A dark
            // centre means only the outline is drawn.
            Utility.DrawRectangle(ref rect, new RotatedRect(new Point2f(50, 50), new Size2f(40, 20), 0), Scalar.All(255));
            Assert.True(rect.At<byte>(40, 50) > 0);
            Assert.True(rect.At<byte>(60, 50) > 0);
            Assert.True(rect.At<byte>(50, 30) > 0);
            Assert.True(rect.At<byte>(50, 70) > 0);
            Assert.Equal(0, rect.At<byte>(50, 50));
            Assert.Equal(0, rect.At<byte>(30, 50));
        }
    }
}
