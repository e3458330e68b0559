/*
 * Licence section of the config JSON; IDCode is the value ConfigReader shortens, and LicenceType
 * is written as its enum name.
 */
using Newtonsoft.Json;
using com.fennozo.CRSSubscription;
using Newtonsoft.Json.Converters;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class LicenceInfo
    {
        /// <summary>
        /// The CRS licencecode to activate with 
        /// </summary>
        public string IDCode { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public LicenseType LicenceType { get; set; }
        public string ActivationCode { get; set; }
        public string Organisation { get; set; }

    }
}
