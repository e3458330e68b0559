/*
 * Abstract base for vehicle result info, holding the request status and registration count shared
 * by every variant. The registration and results properties are abstract and marked ignored here,
 * so each derived class overrides them with its own element names and stores values in the
 * protected fields.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    public abstract class VehicleResultInfo
    {
        protected string _vehicleRegistration;
        protected Results<VehicleResult> _results;
        private RequestStatus _requestStatus;
        private uint _registrationQuantity;

        [IgnoreDataMember]
        [XmlIgnore]
        public abstract string VehicleRegistration { get; set; }
        [IgnoreDataMember]
        [XmlIgnore]
        public abstract Results<VehicleResult> Results { get; set; }

        [DataMember(Name = "req_status")]
        [XmlElement(ElementName = "req_status")]
        public virtual RequestStatus RequestStatus
        {
            get { return _requestStatus; }
            set { _requestStatus = value; }
        }

        [DataMember(Name = "reg_qty")]
        [XmlElement(ElementName = "reg_qty")]
        public virtual uint RegistrationQuantity
        {
            get { return _registrationQuantity; }
            set { _registrationQuantity = value; }
        }
    }
}
