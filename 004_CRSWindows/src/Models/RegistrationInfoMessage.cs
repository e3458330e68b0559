/*
 * Mutable message carrying a plate number, its country, and country-specific extras: a US or
 * Australian state abbreviation, a Swiss colour code and a Finnish vehicle type.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models
{
    public class RegistrationInfoMessage
    {
        public string RegNr { get; set; }

        public CRSCountry RegCountry { get; set; }

        public string UsaStateAbbr { get; set; }
        public string AusStateAbbr { get; set; }
        
        public CheColorCode CheColorCode { get; set; }

        public FinlandVehicleTypeCode FinlandVehicleTypeCode { get; set; }

        public RegistrationInfoMessage()
        {
            // Calling Clear here means a new instance and a reused, cleared one start from the
            // same values.
            Clear();
        }

        /// <summary>
        /// Resets the strings to null and the enums to their Unknown or Unspecified members, so one
        /// instance can be reused between messages.
        /// </summary>
        public void Clear()
        {
            RegNr = null;
            RegCountry = CRSCountry.Unknown;
            UsaStateAbbr = null;
            AusStateAbbr = null;
            CheColorCode = CheColorCode.UNKNOWN;
            FinlandVehicleTypeCode = FinlandVehicleTypeCode.Unspecified;
        }
    }
}
