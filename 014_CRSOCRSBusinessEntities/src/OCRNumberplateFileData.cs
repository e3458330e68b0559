/*
 * Base for OCR file requests with ID code, locale, country and state; the bytes and upload
 * variants derive from it.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    public class OCRNumberplateFileData
    {
        public string IDCode { get; set; }

        public int Locale { get; set; }

        public int Country { get; set; }

        public string CountryState { get; set; }

    }
}
