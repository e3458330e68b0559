/*
 * Two enums whose XmlEnum attributes set the text that XmlSerializer reads and writes: one for the
 * kind of lookup key a reply carries (plate or VIN), one for its country.
 */
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// Values start at 1, so a default-initialized field holds 0, which names no member and has no
    /// XML text.
    /// </summary>
    public enum VisActionReply
    {
        /// <summary>
        /// The XML text equals the member name, so the attribute keeps the wire form stable if the
        /// member is renamed.
        /// </summary>
        [XmlEnum("LicensePlate")]
        LicensePlate = 1,

        [XmlEnum("Vin")]
        Vin = 2,
    }

    public enum VisCountryReply
    {
        /// <summary>
        /// Zero is the enum default, so an unset country is written as "Unknown" and read back as
        /// CNTR_OTHER.
        /// </summary>
        [XmlEnum("Unknown")]
        CNTR_OTHER = 0,

        [XmlEnum("Netherlands")]
        CNTR_NLD = 1,
        [XmlEnum("Belgium")]
        CNTR_BEL = 2,
        [XmlEnum("UnitedStates")]
        CNTR_USA = 3,
        [XmlEnum("UnitedKingdom")]
        CNTR_UK = 4,
        [XmlEnum("Germany")]
        CNTR_GER = 5,
        [XmlEnum("France")]
        CNTR_FRA = 6,
        [XmlEnum("Spain")]
        CNTR_ESP = 7,
        [XmlEnum("Portugal")]
        CNTR_POR = 8,
        [XmlEnum("Italy")]
        CNTR_ITA = 9,

        [XmlEnum("Poland")]
        CNTR_POL = 10,
        [XmlEnum("Czechia")]
        CNTR_CZR = 11,
        [XmlEnum("Sweden")]
        CNTR_SWE = 12,
        [XmlEnum("Denmark")]
        CNTR_DEN = 13,
        [XmlEnum("Norway")]
        CNTR_NOR = 14,
        [XmlEnum("Finland")]
        CNTR_FIN = 15,
        [XmlEnum("Hungary")]
        CNTR_HUN = 16,
        [XmlEnum("Croatia")]
        CNTR_HRV = 17,
        /// <summary>
        /// XML uses the attribute text, not the member name, so this value appears as "Israel".
        /// </summary>
        [XmlEnum("Israel")]
        CNTR_HEB = 18,
        [XmlEnum("Slovenia")]
        CNTR_SLV = 19,
        [XmlEnum("Russia")]
        CNTR_RUS = 20,

        [XmlEnum("Switzerland")]
        CNTR_CHE = 21,
        [XmlEnum("Canada")]
        CNTR_CAN = 22,
        [XmlEnum("UnitedArabEmirates")]
        CNTR_UAE = 23,
        [XmlEnum("Australia")]
        CNTR_AUS = 24,
        [XmlEnum("NewZealand")]
        CNTR_NZL = 25,
        [XmlEnum("SouthAfrica")]
        CNTR_ZAF = 26,
        [XmlEnum("Brazil")]
        CNTR_BRA = 27,
        [XmlEnum("Liechtenstein")]
        CNTR_LIE = 28,
        [XmlEnum("Ukraine")]
        CNTR_UKR = 29,
        [XmlEnum("Austria")]
        CNTR_AUT = 30,
        [XmlEnum("FaroeIslands")]
        CNTR_FRO = 31,
        [XmlEnum("GlobalDat")]
        GlobalDat = 32
    }
}
