/*
 * Reply model holding an extended status code and its description; unlike RequestStatus, it keeps
 * the extended code as text, so any value, numeric or not, is accepted.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class CRSStatus
    {
        private string _statusCodeExt;
        private string _statusCodeDescExt;

        [DataMember(Name = "status_code_ext")]
        [XmlElement("status_code_ext")]
        public string StatusCodeExt
        {
            get { return _statusCodeExt; }
            set { _statusCodeExt = value; }
        }

        [DataMember(Name = "status_desc_ext")]
        [XmlElement("status_desc_ext")]
        public string StatusCodeDescExt
        {
            get { return _statusCodeDescExt; }
            set { _statusCodeDescExt = value; }
        }
    }
}
