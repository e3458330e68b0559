/*
 * Top-level VRD reply, a vrd_reply element in the service namespace that pairs the VRD info with
 * the same settings block the VIN reply uses.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    [XmlRoot(ElementName = "vrd_reply", Namespace = "http://schemas.fennozo.com/service", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    [DataContract()]
    public class VrdDataReply : IVrdDataReply, IVehicleReply
    {
        [DataMember(Name = "vrd_info")]
        [XmlElement(ElementName="vrd_info")]
        public VrdDataInfo VrdDataInfo { get; set; }
        [DataMember(Name = "settings")]
        [XmlElement(ElementName="settings")]
        public Settings Settings { get; set; }
    }
}
