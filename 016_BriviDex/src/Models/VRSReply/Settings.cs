/*
 * Reply settings block holding a country number and a database version string, each mapped to the
 * same lower-case name for both the data-contract and XML serializers.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class Settings
    {
        /// <summary>
        /// A uint, so an absent country reads as 0.
        /// </summary>
        private uint _country;
        private string _databaseVersion;

        [DataMember(Name = "country")]
        [XmlElement(ElementName = "country")]
        public virtual uint Country
        {
            get { return _country; }
            set { _country = value; }
        }

        [DataMember(Name = "database_version")]
        [XmlElement(ElementName = "database_version")]
        public virtual string DatabaseVersion
        {
            get { return _databaseVersion; }
            set { _databaseVersion = value; }
        }
    }
}
