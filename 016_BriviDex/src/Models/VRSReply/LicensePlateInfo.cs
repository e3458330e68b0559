/*
 * Reply model for the plate section of lp_reply. It overrides the inherited registration and
 * results members to bind them to license_plate_reg and to a license_plate_results list of
 * license_plate_result items, and adds the usa_state and che_lp_color values.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class LicensePlateInfo : VehicleResultInfo
    {
        private string _usaState;
        private uint _cheLpColor;

        [DataMember(Name = "license_plate_reg")]
        [XmlElement("license_plate_reg")]
        public override string VehicleRegistration
        {
            // Reads and writes the field declared in VehicleResultInfo, not a field of this class.
            get { return _vehicleRegistration; }
            set { _vehicleRegistration = value; }
        }

        [DataMember(Name = "usa_state")]
        [XmlElement("usa_state")]
        public string UsaState
        {
            get { return _usaState; }
            set { _usaState = value; }
        }

        /// <summary>
        /// A uint here, while the request-side LicensePlateRegistrationInfoCH uses an int.
        /// </summary>
        [DataMember(Name = "che_lp_color")]
        [XmlElement("che_lp_color")]
        public uint CheLpColor
        {
            get { return _cheLpColor; }
            set { _cheLpColor = value; }
        }

        /// <summary>
        /// XmlArray names the wrapper element, and XmlArrayItem names each entry inside it.
        /// </summary>
        [DataMember(Name = "license_plate_results")]
        [XmlArray("license_plate_results"), XmlArrayItem("license_plate_result")]
        public override Results<VehicleResult> Results
        {
            get { return _results; }
            set { _results = value; }
        }
    }
}
