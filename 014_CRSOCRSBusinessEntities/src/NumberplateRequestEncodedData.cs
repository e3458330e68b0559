/*
 * Extends the base request fields with the image carried as a string.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    public class NumberplateRequestEncodedData : NumberplateRequestData
    {
        public string ImageBytes { get; set; }
    }
}
