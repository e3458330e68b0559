/*
 * Extends the request settings with an optional custom settings block, nesting its element inside
 * the settings element built by the base class.
 */
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models
{
    public class VehicleRequestCustomSettings : VehicleRequestSettings
    {
        public VehicleRequestCustomSettings(CustomSettings customSettings, int crsLanguage, string idCode, string databaseVersion, string softwareVersion, string device, string osVersion, int country) : 
            base(crsLanguage, idCode, databaseVersion, softwareVersion, device, osVersion, country)
        {
            CustomSettings = customSettings;
        }
        
        public CustomSettings CustomSettings { get; }

        /// <summary>
        /// Builds the base settings element, then appends the custom element as its last child;
        /// when CustomSettings is null, or either conversion yields null, the base element is
        /// returned without it.
        /// </summary>
        public override System.Xml.Linq.XElement GenerateXElement()
        {
            var ele = base.GenerateXElement();
            System.Xml.Linq.XElement customSettingsEle = null;
            if(this.CustomSettings != null)
            {
                customSettingsEle = this.CustomSettings.GenerateXElement();
            }

            if(ele != null && customSettingsEle != null)
            {
                ele.Add(customSettingsEle);
            }

            return ele;
        }
    }
}
