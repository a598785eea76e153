/*
 * Checks Interation.KImageToMat on small bitmaps. An 8-bit indexed image must become a one-channel
 * Mat holding the raw grey bytes. 24- and 32-bit colour images must keep their pixels in BGR order
 * with 3 or 4 channels, and a null image must give an empty Mat. Probing the first column and the
 * last row and column catches any row or stride misalignment.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using KI.ProgramEx.ObjectValue;
using OpenCvSharp;
using Xunit;
using static DradaZo.Algorithm;

namespace DradaZo.Tests
{
    public class InterationTests
    {
        [Fact]
        public void EightBitImageKeepsItsGreyValues()
        {
            // A width of 5 pads each bitmap row to 8 bytes; the Mat must still read them row by row.
            Bitmap bitmap = new Bitmap(5, 3, PixelFormat.Format8bppIndexed);
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, 5, 3), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            // Each row starts with y·10 and ends with y·10+4, so row 2, column 4 reads 24 and row
            // 1, column 0 reads 10.
            for (int y = 0; y < 3; y++)
                Marshal.Copy(new byte[] { (byte)(y * 10), 1, 2, 3, (byte)(y * 10 + 4) }, 0, locked.Scan0 + y * locked.Stride, 5);
            bitmap.UnlockBits(locked);
            Interation.KImageToMat(new KImage(bitmap), out Mat mat);
            Assert.Equal(MatType.CV_8UC1, mat.Type());
            Assert.Equal(new OpenCvSharp.Size(5, 3), mat.Size());
            Assert.Equal(24, mat.At<byte>(2, 4));
            Assert.Equal(10, mat.At<byte>(1, 0));
        }

        /// <summary>
        /// Format32bppRgb is expected to come out with 3 channels, while Format32bppArgb keeps 4.
        /// </summary>
        [Theory]
        [InlineData(PixelFormat.Format24bppRgb, 3)]
        [InlineData(PixelFormat.Format32bppArgb, 4)]
        [InlineData(PixelFormat.Format32bppRgb, 3)]
        public void ColourImageKeepsItsPixels(PixelFormat format, int channels)
        {
            Bitmap bitmap = new Bitmap(5, 3, format);
            // Color.FromArgb takes red, green and blue after alpha, and the Mat stores them as
            // blue, green, red, hence (30,20,10).
            bitmap.SetPixel(4, 2, System.Drawing.Color.FromArgb(255, 10, 20, 30));
            bitmap.SetPixel(0, 1, System.Drawing.Color.FromArgb(255, 40, 50, 60));
            Interation.KImageToMat(new KImage(bitmap), out Mat mat);
            Assert.Equal(channels, mat.Channels());
            Assert.Equal(new OpenCvSharp.Size(5, 3), mat.Size());
            Assert.Equal(new Vec3b(30, 20, 10), Pixel(mat, 2, 4));
            Assert.Equal(new Vec3b(60, 50, 40), Pixel(mat, 1, 0));
        }

        /// <summary>
        /// Reads the first three channels whether the Mat has 3 or 4, so the colour checks ignore
        /// alpha.
        /// </summary>
        static Vec3b Pixel(Mat mat, int row, int col)
        {
            return mat.Channels() == 4 ? new Vec3b(mat.At<Vec4b>(row, col)[0], mat.At<Vec4b>(row, col)[1], mat.At<Vec4b>(row, col)[2]) : mat.At<Vec3b>(row, col);
        }

        [Fact]
        public void NullImageGivesEmptyMat()
        {
            Interation.KImageToMat(null, out Mat mat);
            Assert.True(mat.Empty());
        }
    }
}
