/*
 * Carries a VIN as the registration value and exposes it read-only as the vin_code_reg element
 * inside vin_code_info.
 */
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_VIN_CODE_INFO, Namespace = Constants.XNAMESPACE)]
    public class VINRegistrationInfo : RegistrationInfo
    {
        [XmlElement(Constants.XE_VIN_CODE_REG)]
        public string VIN { get { return _vehicleRegistration; } }
        
        public VINRegistrationInfo(string vinRegistration) : base(vinRegistration)
        {
        }
    }
}
