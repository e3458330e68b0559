/*
 * Reply model pairing a result info code with its description, both kept as text and bound to
 * result_info_code and result_info_desc.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class ResultInfo
    {
        private string _resultInfoCode;
        private string _resultInfoDescription;

        [DataMember(Name = "result_info_code")]
        [XmlElement("result_info_code")]
        public string ResultInfoCode
        {
            get { return _resultInfoCode; }
            set { _resultInfoCode = value; }
        }

        [DataMember(Name = "result_info_desc")]
        [XmlElement("result_info_desc")]
        public string ResultInfoDescription
        {
            get { return _resultInfoDescription; }
            set { _resultInfoDescription = value; }
        }
    }
}
