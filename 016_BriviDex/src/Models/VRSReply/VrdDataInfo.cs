/*
 * Body of a VRD reply, holding the result and the version, both kept as raw strings under
 * vrd_result and vrd_version.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class VrdDataInfo
    {
        [DataMember(Name = "vrd_result")]
        [XmlElement(ElementName = "vrd_result")]
        public string VrdResult { get; set; }

        [DataMember(Name = "vrd_version")]
        [XmlElement(ElementName = "vrd_version")]
        public string VrdVersion { get; set; }
    }
}
