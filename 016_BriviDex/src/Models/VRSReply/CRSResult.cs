/*
 * Reply model for one CRS result entry: a record id, a description, and the CRS file version and
 * name, each bound by XmlElement and DataMember to the same lowercase element name.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class CRSResult
    {
        /// <summary>
        /// Backing fields for virtual properties, so a subclass can override how each value is read
        /// or stored.
        /// </summary>
        private uint _recID;
        private string _description;
        private string _crsFileVersion;
        private string _crsFileName;

        /// <summary>
        /// Element names are written as literals matching the XE_ constants rather than referencing
        /// them.
        /// </summary>
        [DataMember(Name = "rec_id")]
        [XmlElement("rec_id")]
        public virtual uint RecId
        {
            get { return _recID; }
            set { _recID = value; }
        }

        [DataMember(Name = "desc")]
        [XmlElement("desc")]
        public virtual string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DataMember(Name = "crs_file_version")]
        [XmlElement("crs_file_version")]
        public virtual string CRSFileVersion
        {
            get { return _crsFileVersion; }
            set { _crsFileVersion = value; }
        }

        [DataMember(Name = "crs_file_name")]
        [XmlElement("crs_file_name")]
        public virtual string CRSFileName
        {
            get { return _crsFileName; }
            set { _crsFileName = value; }
        }
    }
}
