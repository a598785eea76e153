/*
 * Wraps a KImage's pixels in an OpenCV Mat. It shares memory for 8-bit indexed, 24-bit and 32-bit
 * formats and copies through a Bitmap otherwise.
 */
using KI.ProgramEx.ObjectValue;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System.Drawing;
using System.Drawing.Imaging;

namespace DradaZo
{
    public class KInteration
    {
        /// <summary>
        /// KImage对象转换为OpenCV对应的Mat矩阵,内存不发生拷贝
        /// </summary>
        /// <param name="image">输入KImage对象</param>
        /// <param name="mat">输出Mat矩阵</param>
        public void KImageToMat(KImage image, out Mat mat)
        {
            // A null or invalid image yields an empty Mat. In the three direct formats the Mat
            // points at image.IntPtrData with an automatic row step (width × channels). It is
            // valid only while that buffer lives, and its rows must be packed without padding.
            mat = new Mat();
            if (image == null || !image.IsValid())
                return;

            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                // Indexed pixels are taken as raw palette indices in one channel; the palette is
                // not applied.
                mat = Mat.FromPixelData(image.Height, image.Width, MatType.CV_8UC1, image.IntPtrData, 0);
            }
            else if (image.PixelFormat == PixelFormat.Format24bppRgb)
            {
                mat = Mat.FromPixelData(image.Height, image.Width, MatType.CV_8UC3, image.IntPtrData, 0);
            }
            else if (image.PixelFormat == PixelFormat.Format32bppArgb)
            {
                mat = Mat.FromPixelData(image.Height, image.Width, MatType.CV_8UC4, image.IntPtrData, 0);
            }
            else
            {
                using Bitmap bm = new Bitmap(image.Image);
                // Other formats are copied, so this Mat owns its data.
                mat = BitmapConverter.ToMat(bm);
            }
        }
    }
}
