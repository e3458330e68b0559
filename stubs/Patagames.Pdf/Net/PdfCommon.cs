// Stand-in for Patagames.Pdf.Net's PdfCommon (Patagames.Pdf package), written for this project: it loads PDFium
// through Docnet.Core.
using Docnet.Core;

namespace Patagames.Pdf.Net
{
    /// <summary>
    /// Starts the PDF library.
    /// </summary>
    public static class PdfCommon
    {
        /// <summary>
        /// Loads and starts the PDF library.
        /// </summary>
        public static void Initialize()
        {
            _ = DocLib.Instance;
        }
    }
}
