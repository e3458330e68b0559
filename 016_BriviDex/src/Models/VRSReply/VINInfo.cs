/*
 * VIN variant of the vehicle result info. It overrides the base's ignored abstract registration
 * and results properties to give them VIN-specific element names, and stores their values in the
 * base's protected fields.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class VINInfo : VehicleResultInfo
    {
        [DataMember(Name = "vin_code_reg")]
        [XmlElement(ElementName = "vin_code_reg")]
        public override string VehicleRegistration
        {
            get { return _vehicleRegistration; }
            set { _vehicleRegistration = value; }
        }

        /// <summary>
        /// Serialized as a vin_code_results wrapper holding one vin_code_result element per item.
        /// </summary>
        [DataMember(Name = "vin_code_results")]
        [XmlArray(ElementName = "vin_code_results")]
        [XmlArrayItem(ElementName = "vin_code_result")]
        public override Results<VehicleResult> Results
        {
            get { return _results; }
            set { _results = value; }
        }
    }
}
