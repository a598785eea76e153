// Stand-in for KI.ProgramEx.ObjectValue.KImage, the image object of the host program that is not
// available here. It holds only what KInteration.KImageToMat calls: built from a Bitmap, it copies
// the pixels row after row with no padding, so IntPtrData can be wrapped with OpenCV's default step.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace KI.ProgramEx.ObjectValue
{
    public class KImage
    {
        private readonly byte[] _data;

        public KImage(Bitmap bitmap)
        {
            Image = bitmap;
            Width = bitmap.Width;
            Height = bitmap.Height;
            PixelFormat = bitmap.PixelFormat;
            int rowBytes = Width * System.Drawing.Image.GetPixelFormatSize(PixelFormat) / 8;
            _data = GC.AllocateArray<byte>(rowBytes * Height, pinned: true);
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat);
            for (int y = 0; y < Height; y++)
                Marshal.Copy(locked.Scan0 + y * locked.Stride, _data, y * rowBytes, rowBytes);
            bitmap.UnlockBits(locked);
            IntPtrData = Marshal.UnsafeAddrOfPinnedArrayElement(_data, 0);
        }

        public int Width { get; }
        public int Height { get; }
        public PixelFormat PixelFormat { get; }
        public IntPtr IntPtrData { get; }
        public Image Image { get; }

        public bool IsValid()
        {
            return Image != null && Width > 0 && Height > 0;
        }
    }
}
