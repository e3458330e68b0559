/*
 * Root of a license plate reply: lp_reply in the service namespace, holding one license_plate_info
 * element and one settings element.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// IsNullable = false means the root is never written as an xsi:nil element.
    /// </summary>
    [DataContract]
    [XmlType(AnonymousType = true)]
    [XmlRoot("lp_reply", Namespace = "http://schemas.fennozo.com/service", IsNullable = false)]
    public class LicensePlateReply : ILicensePlateReply, IVehicleReply
    {
        [DataMember(Name = "license_plate_info")]
        [XmlElement("license_plate_info")]
        public LicensePlateInfo LicensePlateInfo { get; set; }
        
        [DataMember(Name = "settings")]
        [XmlElement("settings")]
        public Settings Settings { get; set; }        
    }
}
