/*
 * One VRS entry: the request date and the response kept as unparsed strings, plus an integer
 * response type.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class VrsData
    {
        [DataMember(Name = "request_date")]
        [XmlElement(ElementName = "request_date")]
        public string RequestDate { get; set; }
        [DataMember(Name = "vrs_response")]
        [XmlElement(ElementName = "vrs_response")]
        public string VrsResponse { get; set; }
        /// <summary>
        /// An int, so a missing vrs_response_type reads as 0.
        /// </summary>
        [DataMember(Name = "vrs_response_type")]
        [XmlElement(ElementName = "vrs_response_type")]
        public int VrsResponseType { get; set; }
    }
}
