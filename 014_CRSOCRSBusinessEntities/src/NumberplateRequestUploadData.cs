/*
 * Extends the base request fields with the image as a raw byte array.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    public class NumberplateRequestUploadData : NumberplateRequestData
    {
        public byte[] File { get; set; }
    }
}
