/*
 * Settings holder with a URL, a secret key and three integer settings, which stay at their
 * defaults until assigned.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    public class OpenALPROptions
    {
        public string Url { get; set; }
        public string SecretKey { get; set; }
        public int RecogniseVehicle { get; set; }
        public int ReturnImage { get; set; }
        public int TopResults { get; set; }
    }
}
