/*
 * Top-level VRS reply, a vrs_reply element in the service namespace that holds only a list of VRS
 * entries.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.fennozo.com/service", IsNullable=false, ElementName="vrs_reply")]
    [DataContract()]
    public class VrsDataReply : IVrsDataReply
    {
        /// <summary>
        /// Entries sit as vrs_data elements inside a vrs_results wrapper.
        /// </summary>
        [DataMember(Name = "vrs_results")]
        [XmlArray(ElementName = "vrs_results")]
        [XmlArrayItem(ElementName = "vrs_data")]
        public Results<VrsData> Results { get; set; }
    }
}
