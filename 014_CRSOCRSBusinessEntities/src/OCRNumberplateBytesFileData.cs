/*
 * Adds string image data to the shared OCR numberplate file fields.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    public class OCRNumberplateBytesFileData : OCRNumberplateFileData
    {
        public string ImageBytes { get; set; }

    }
}
