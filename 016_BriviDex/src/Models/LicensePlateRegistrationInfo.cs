/*
 * Models the license plate part of a request: the base type exposes the plate text stored by
 * RegistrationInfo as license_plate_reg, and four variants add one extra field beside it — a state
 * as text for Aus and US, or an integer for CH plate colour and FIN vehicle type. Each becomes a
 * single XML element through the inherited GenerateXElement.
 */
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_LICENSE_PLATE_INFO, Namespace = Constants.XNAMESPACE)]
    public class LicensePlateRegistrationInfo : RegistrationInfo
    {
        /// <summary>
        /// Read-only view of the value passed to the base constructor; with no setter, the plate
        /// cannot change after construction.
        /// </summary>
        [XmlElement(Constants.XE_LICENSE_PLATE_REG)]
        public string LicensePlate { get { return _vehicleRegistration; } }

        public LicensePlateRegistrationInfo(string licensePlate) : base(licensePlate)
        {
        }
    }

    public class LicensePlateRegistrationInfoAus : LicensePlateRegistrationInfo
    {
        [XmlElement(Constants.XE_AUS_STATE)]
        public string AusState { get; }

        /// <summary>
        /// In all four variants the extra field comes first and the plate second, so swapping two
        /// string arguments in the Aus or US constructor compiles silently.
        /// </summary>
        public LicensePlateRegistrationInfoAus(string stateOfAustralia, string licensePlate) : base(licensePlate)
        {
            AusState = stateOfAustralia;
        }
    }

    public class LicensePlateRegistrationInfoCH : LicensePlateRegistrationInfo
    {
        [XmlElement(Constants.XE_CHE_LP_COLOUR)]
        public int LicensePlateColour { get; }

        /// <summary>
        /// Kept as an int here, while the reply-side CheLpColor is a uint.
        /// </summary>
        public LicensePlateRegistrationInfoCH(int licensePlateColour, string licensePlate) : base(licensePlate)
        {
            LicensePlateColour = licensePlateColour;
        }
    }

    public class LicensePlateRegistrationInfoFIN : LicensePlateRegistrationInfo
    {
        [XmlElement(Constants.XE_FIN_VEHICLE_TYPE)]
        public int VehicleType { get; }

        public LicensePlateRegistrationInfoFIN(int vehicleType, string licensePlate) : base(licensePlate)
        {
            VehicleType = vehicleType;
        }
    }

    public class LicensePlateRegistrationInfoUS : LicensePlateRegistrationInfo
    {
        [XmlElement(Constants.XE_USA_STATE)]
        public string USAState { get; }

        public LicensePlateRegistrationInfoUS(string stateOfUSA, string licensePlate) : base(licensePlate)
        {
            USAState = stateOfUSA;
        }
    }
}
