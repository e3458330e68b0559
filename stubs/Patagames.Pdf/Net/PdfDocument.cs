// Stand-in for Patagames.Pdf.Net's PdfDocument (Patagames.Pdf package), written for this project: it reads the
// document through Docnet.Core.
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace Patagames.Pdf.Net
{
    /// <summary>
    /// A PDF document.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        /// <summary>
        /// Dispose is empty in this stub, unlike Patagames, which frees the native document.
        /// </summary>
        private PdfDocument(byte[] content)
        {
            using (IDocReader reader = DocLib.Instance.GetDocReader(content, new PageDimensions(1.0)))
            {
                Pages = Enumerable.Range(0, reader.GetPageCount()).Select(index =>
                {
                    using (IPageReader pageReader = reader.GetPageReader(index))
                    {
                        return new PdfPage(content, index, pageReader.GetPageWidth(), pageReader.GetPageHeight());
                    }
                }).ToList();
            }
        }

        /// <summary>
        /// The pages of the document.
        /// </summary>
        public IReadOnlyList<PdfPage> Pages { get; }

        /// <summary>
        /// Loads a PDF file.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The document.</returns>
        public static PdfDocument Load(string path)
        {
            return new PdfDocument(File.ReadAllBytes(path));
        }

        /// <summary>
        /// Closes the document.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
