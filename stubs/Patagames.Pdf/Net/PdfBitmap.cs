// Stand-in for Patagames.Pdf.Net's PdfBitmap (Patagames.Pdf package), written for this project.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Patagames.Pdf.Net
{
    /// <summary>
    /// A 32-bit BGRA bitmap to render pages into.
    /// </summary>
    public class PdfBitmap : IDisposable
    {
        private readonly int _width;
        private readonly int _height;
        private readonly byte[] _buffer;
        private readonly bool _useAlphaChannel;
        private Bitmap _image;

        /// <summary>
        /// Creates a transparent bitmap.
        /// </summary>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        /// <param name="useAlphaChannel">Whether <see cref="Image"/> keeps the alpha channel.</param>
        public PdfBitmap(int width, int height, bool useAlphaChannel)
        {
            _width = width;
            _height = height;
            _buffer = GC.AllocateArray<byte>(width * height * 4, pinned: true);
            _useAlphaChannel = useAlphaChannel;
        }

        /// <summary>
        /// The bitmap as an image, sharing its pixels.
        /// </summary>
        public Image Image => _image ??= new Bitmap(_width, _height, _width * 4,
            _useAlphaChannel ? PixelFormat.Format32bppArgb : PixelFormat.Format32bppRgb,
            Marshal.UnsafeAddrOfPinnedArrayElement(_buffer, 0));

        /// <summary>
        /// Fills a rectangle with a colour.
        /// </summary>
        public void FillRect(int left, int top, int width, int height, FS_COLOR color)
        {
            for (int row = Math.Max(0, top); row < Math.Min(_height, top + height); row++)
            {
                for (int column = Math.Max(0, left); column < Math.Min(_width, left + width); column++)
                {
                    int offset = (row * _width + column) * 4;
                    _buffer[offset] = color.B;
                    _buffer[offset + 1] = color.G;
                    _buffer[offset + 2] = color.R;
                    _buffer[offset + 3] = color.A;
                }
            }
        }

        /// <summary>
        /// Draws BGRA pixels over the bitmap into a rectangle, blending by their alpha.
        /// </summary>
        internal void Draw(byte[] pixels, int pixelsWidth, int pixelsHeight, int left, int top, int width, int height)
        {
            for (int row = 0; row < Math.Min(pixelsHeight, height); row++)
            {
                for (int column = 0; column < Math.Min(pixelsWidth, width); column++)
                {
                    int x = left + column;
                    int y = top + row;
                    if (x < 0 || y < 0 || x >= _width || y >= _height)
                    {
                        continue;
                    }
                    int source = (row * pixelsWidth + column) * 4;
                    int target = (y * _width + x) * 4;
                    int alpha = pixels[source + 3];
                    for (int channel = 0; channel < 3; channel++)
                    {
                        _buffer[target + channel] = (byte)((pixels[source + channel] * alpha + _buffer[target + channel] * (255 - alpha)) / 255);
                    }
                    _buffer[target + 3] = (byte)(alpha + _buffer[target + 3] * (255 - alpha) / 255);
                }
            }
        }

        /// <summary>
        /// Releases the image.
        /// </summary>
        public void Dispose()
        {
            _image?.Dispose();
        }
    }
}
