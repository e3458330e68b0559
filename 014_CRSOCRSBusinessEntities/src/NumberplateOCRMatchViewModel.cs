/*
 * Holds one registration text candidate and its optional confidence score.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    public class NumberplateOCRMatchViewModel
    {
        public string RegistrationMatch { get; set; }

        public float? Confidence { get; set; }
    }
}
