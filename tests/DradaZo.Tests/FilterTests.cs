/*
 * Checks Filter.CriticalPointsSubPix and Filter.GetXDirectionDeviation. A blurred spot must be
 * reported as a single minimum when dark on light and a single maximum when light on dark, close
 * to its centre (30,40). An empty Mat must give three empty lists. The x-derivative-of-Gaussian
 * kernel must have the expected size, value and odd symmetry.
 */
using System;
using System.Collections.Generic;
using OpenCvSharp;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Blurring with sigma 2 turns the filled radius-3 disc into a smooth bump with one
        /// extremum at its centre.
        /// </summary>
        static Mat Spot(double ground, double spot)
        {
            Mat image = new Mat(100, 120, MatType.CV_8UC1, Scalar.All(ground));
            Cv2.Circle(image, new Point(30, 40), 3, Scalar.All(spot), -1);
            Cv2.GaussianBlur(image, image, new OpenCvSharp.Size(0, 0), 2);
            return image;
        }

        [Fact]
        public void DarkSpotIsMinimumAndLightSpotMaximum()
        {
            Filter.CriticalPointsSubPix(Spot(220, 20), 6, 2, 1, out List<Point2f> minima, out List<Point2f> maxima, out _);
            Assert.Empty(maxima);
            Point2f dark = Assert.Single(minima);
            Assert.InRange(dark.X, 29, 31);
            Assert.InRange(dark.Y, 39, 41);

            Filter.CriticalPointsSubPix(Spot(20, 220), 6, 2, 1, out minima, out maxima, out _);
            Assert.Empty(minima);
            Point2f light = Assert.Single(maxima);
            Assert.InRange(light.X, 29, 31);
            Assert.InRange(light.Y, 39, 41);

            Filter.CriticalPointsSubPix(new Mat(), 6, 2, 1, out minima, out maxima, out List<Point2f> saddles);
            Assert.Empty(minima);
            Assert.Empty(maxima);
            Assert.Empty(saddles);
        }

        [Fact]
        public void XDirectionDeviationIsGaussianDerivativeAlongColumns()
        {
            // A half-width of 3 gives a 7x7 kernel, 2w+1 on each side.
            int w = 3;
            double sigma = 1.5;
            double[,] kernel = Filter.GetXDirectionDeviation(w, sigma);
            Assert.Equal(7, kernel.GetLength(0));
            Assert.Equal(7, kernel.GetLength(1));
            // One column right of centre (x 1, y 0), the Gaussian x-derivative
            // -x/(2πσ⁴)·exp(-(x²+y²)/(2σ²)) gives this value. Columns index x and rows index y.
            Assert.Equal(-1 / (2 * Math.PI * Math.Pow(sigma, 4)) * Math.Exp(-1 / (2 * sigma * sigma)), kernel[w, w + 1], 12);
            for (int i = 0; i < 7; i++)
            {
                // The centre column is zero, and columns mirrored about it are negatives of each
                // other.
                Assert.Equal(0, kernel[i, w]);
                for (int j = 1; j <= w; j++)
                    Assert.Equal(-kernel[i, w - j], kernel[i, w + j], 12);
            }
        }
    }
}
