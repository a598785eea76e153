// Stand-in for OpenCvSharp.Extensions.BitmapConverter, whose package (OpenCvSharp4.Extensions) is
// not served here. It holds only ToMat(Bitmap), which KInteration.KImageToMat calls: the bitmap is
// locked as 24bpp BGR and copied row by row, minding the stride, into a new CV_8UC3 Mat.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Mat ToMat(Bitmap src)
        {
            Mat mat = new Mat(src.Height, src.Width, MatType.CV_8UC3);
            BitmapData locked = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[src.Width * 3];
            for (int y = 0; y < src.Height; y++)
            {
                Marshal.Copy(locked.Scan0 + y * locked.Stride, row, 0, row.Length);
                Marshal.Copy(row, 0, mat.Ptr(y), row.Length);
            }
            src.UnlockBits(locked);
            return mat;
        }
    }
}
