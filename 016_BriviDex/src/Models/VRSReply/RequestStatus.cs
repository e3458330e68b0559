/*
 * Reply model for a request's status: a code and description, plus an extended code and
 * description. Both codes are ints, so XmlSerializer fails on status_code or status_code_ext text
 * that is not numeric.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class RequestStatus
    {
        private int _statusCode;
        private string _statusDescription;
        /// <summary>
        /// An int here, whereas CRSStatus keeps status_code_ext as a string.
        /// </summary>
        private int _statusCodeExt;
        private string _statusDescriptionExt;

        /// <summary>
        /// Gets or sets the request status id.
        /// </summary>
        [DataMember(Name = "status_code")]
        [XmlElement("status_code")]
        public virtual int StatusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }

        /// <summary>
        /// Gets or sets the description of the current Status Code
        /// </summary>
        [DataMember(Name = "status_desc")]
        [XmlElement("status_desc")]
        public virtual string StatusDescription
        {
            get { return _statusDescription; }
            set { _statusDescription = value; }
        }

        [DataMember(Name = "status_code_ext")]
        [XmlElement("status_code_ext")]
        public virtual int StatusCodeExt
        {
            get { return _statusCodeExt; }
            set { _statusCodeExt = value; }
        }

        [DataMember(Name = "status_desc_ext")]
        [XmlElement("status_desc_ext")]
        public virtual string StatusDescriptionExt
        {
            get { return _statusDescriptionExt; }
            set { _statusDescriptionExt = value; }
        }
    }
}
