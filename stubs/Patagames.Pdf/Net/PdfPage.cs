// Stand-in for Patagames.Pdf.Net's PdfPage (Patagames.Pdf package), written for this project: Docnet.Core renders it.
using Docnet.Core;
using Docnet.Core.Readers;
using Patagames.Pdf.Enums;

namespace Patagames.Pdf.Net
{
    /// <summary>
    /// A page of a PDF document.
    /// </summary>
    public class PdfPage
    {
        private readonly byte[] _content;
        private readonly int _index;

        internal PdfPage(byte[] content, int index, float width, float height)
        {
            _content = content;
            _index = index;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The width of the page in points.
        /// </summary>
        public float Width { get; }

        /// <summary>
        /// The height of the page in points.
        /// </summary>
        public float Height { get; }

        /// <summary>
        /// Renders the page into a rectangle of a bitmap, over what the bitmap holds.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <param name="x">The left of the rectangle.</param>
        /// <param name="y">The top of the rectangle.</param>
        /// <param name="width">The width of the rectangle.</param>
        /// <param name="height">The height of the rectangle.</param>
        /// <param name="rotate">The rotation of the page.</param>
        /// <param name="flags">The rendering options.</param>
        public void Render(PdfBitmap bitmap, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags)
        {
            using (IDocReader reader = DocLib.Instance.GetDocReader(_content, new Docnet.Core.Models.PageDimensions(width / (double)Width)))
            using (IPageReader pageReader = reader.GetPageReader(_index))
            {
                byte[] image = pageReader.GetImage(flags.HasFlag(RenderFlags.FPDF_ANNOT) ? Docnet.Core.Models.RenderFlags.RenderAnnotations : 0);
                bitmap.Draw(image, pageReader.GetPageWidth(), pageReader.GetPageHeight(), x, y, width, height);
            }
        }
    }
}
