/*
 * Adds string image data to the shared numberplate request fields.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    public class VinOcrRequestUploadData : NumberplateRequestData
    {
        public string ImageBytes { get; set; }
    }
}
