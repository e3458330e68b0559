/*
 * Top-level VIN reply, read or written as a vc_reply element in the service namespace, holding the
 * VIN info and the shared settings block; both are null when their elements are absent.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    [XmlRoot(ElementName = "vc_reply", Namespace = "http://schemas.fennozo.com/service", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    [DataContract()]
    public class VINReply : IVINReply, IVehicleReply
    {
        [DataMember(Name = "vin_code_info")]
        [XmlElement(ElementName = "vin_code_info")]
        public VINInfo VINInfo { get; set; }
        [DataMember(Name = "settings")]
        [XmlElement(ElementName = "settings")]
        public Settings Settings { get; set; }
    }
}
