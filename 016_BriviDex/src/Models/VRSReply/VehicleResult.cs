/*
 * One vehicle result within a reply: registration description and id, a CRS count and status,
 * lists of CRS results and result-info entries, and vehicle properties. Each property maps to the
 * same snake_case name for both serializers, and the two lists are wrapped in container elements.
 * One computed property looks up a specific result-info entry.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public class VehicleResult
    {
        private string _registrationDescription;
        private string _registrationId;
        private uint _crsQuantity;
        private CRSStatus _crsStatus;
        private Results<CRSResult> _crsResults;
        private Results<ResultInfo> _resultInfoTable;
        private VehicleProperties _vehicleProperties;

        [DataMember(Name = "reg_description")]
        [XmlElement(ElementName="reg_description")]
        public virtual string RegistrationDescription
        {
            get { return _registrationDescription; }
            set { _registrationDescription = value; }
        }

        [DataMember(Name = "reg_id")]
        [XmlElement(ElementName = "reg_id")]
        public virtual string RegistrationId
        {
            get { return _registrationId; }
            set { _registrationId = value; }
        }

        /// <summary>
        /// Nothing here keeps this count in step with the number of items in CRSResults.
        /// </summary>
        [DataMember(Name = "crs_qty")]
        [XmlElement(ElementName = "crs_qty")]
        public virtual uint CRSQuantity
        {
            get { return _crsQuantity; }
            set { _crsQuantity = value; }
        }

        [DataMember(Name = "crs_status")]
        [XmlElement(ElementName = "crs_status")]
        public virtual CRSStatus CRSStatus
        {
            get { return _crsStatus; }
            set { _crsStatus = value; }
        }

        /// <summary>
        /// Items appear as crs_result elements inside a crs_results wrapper; the list is null until
        /// set.
        /// </summary>
        [DataMember(Name = "crs_results")]
        [XmlArray(ElementName = "crs_results")]
        [XmlArrayItem(ElementName = "crs_result")]
        public virtual Results<CRSResult> CRSResults
        {
            get { return _crsResults; }
            set { _crsResults = value; }
        }

        [DataMember(Name = "result_info_table")]
        [XmlArray(ElementName = "result_info_table")]
        [XmlArrayItem(ElementName = "result_info")]
        public virtual Results<ResultInfo> ResultInfoTable
        {
            get
            {
                return _resultInfoTable;
            }
            set
            {
                _resultInfoTable = value;
            }
        }

        /// <summary>
        /// Returns the first entry whose code equals the string "22", or null when the table is
        /// null or has no such entry. It has no setter and no serializer attributes.
        /// </summary>
        public ResultInfo AlterativeFuelTypeResultInfo => this.ResultInfoTable?.FirstOrDefault(resultInfo => resultInfo.ResultInfoCode == 22.ToString());

        [DataMember(Name = "vehicle_properties")]
        [XmlElement(ElementName = "vehicle_properties")]
        public virtual VehicleProperties VehicleProperties
        {
            get { return _vehicleProperties; }
            set { _vehicleProperties = value; }
        }
    }
}
