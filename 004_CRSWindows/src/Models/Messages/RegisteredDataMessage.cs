using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models.Messages
{
    /// <summary>
    /// Opens the registered data of a registration found by the VRS.
    /// </summary>
    public class RegisteredDataMessage
    {
        public RegisteredDataMessage(string recId, string description, string licensePlate, CRSCountry selectedCountry)
        {
            RecId = recId;
            Description = description;
            LicensePlate = licensePlate;
            SelectedCountry = selectedCountry;
        }

        /// <summary>The registration id (reg_id) the registered data is asked for.</summary>
        public string RecId { get; }

        public string Description { get; }

        public string LicensePlate { get; }

        public CRSCountry SelectedCountry { get; }
    }
}
