/*
 * Pairs document text content with PDF metadata that may be null.
 */
using com.fennozo.CRS.Windows.Models.OCR;

namespace com.fennozo.CRS.Windows.Models
{
    public class ConvertDocument
    {
        public string Content { get; set; }
        public PdfMetadata? Metadata { get; set; }
    }
}
