/*
 * Request settings sent as a settings element: language and country codes as ints, plus id code,
 * database and software versions, device and OS version as text. Values are fixed at construction
 * and converted by the shared ToXElement extension, and VehicleRequestCustomSettings overrides the
 * conversion to append custom settings.
 */
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models.Extensions;
using System.Xml.Linq;
using System.Xml;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_SETTINGS, Namespace = Constants.XNAMESPACE)]
    public class VehicleRequestSettings
    {
        /// <summary>
        /// Stores every argument as given; null strings and any int values are accepted without
        /// validation.
        /// </summary>
        public VehicleRequestSettings(int crsLanguage, string idCode, string databaseVersion, 
            string softwareVersion, string device, string osVersion, int country)
        {
            CRSLanguage = crsLanguage;
            IDCode = idCode;
            DatabaseVersion = databaseVersion;
            SoftwareVersion = softwareVersion;
            Device = device;
            OSVersion = osVersion;
            Country = country;
        }

        [XmlElement(Constants.XE_CRS_LANGUAGE)]
        public int CRSLanguage { get; }
        [XmlElement(Constants.XE_COUNTRY)]
        public int Country { get; }
        [XmlElement(Constants.XE_ID_CODE)]
        public string IDCode { get; }
        [XmlElement(Constants.XE_DATABASE_VERSION)]
        public string DatabaseVersion { get; }
        [XmlElement(Constants.XE_SOFTWARE_VERSION)]
        public string SoftwareVersion { get; }
        [XmlElement(Constants.XE_DEVICE)]
        public string Device { get; }
        [XmlElement(Constants.XE_OS_VERSION)]
        public string OSVersion { get; }

        /// <summary>
        /// Virtual so VehicleRequestCustomSettings can append its own child to the element this
        /// returns.
        /// </summary>
        public virtual XElement GenerateXElement()
        {
            return this.ToXElement();
        }
    }	
}
