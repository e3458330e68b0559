/*
 * VIN request whose XmlRoot sets the generated document's root element to vc_request; everything
 * else comes from VehicleRequestInfo.
 */
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_REQUEST_VIN, Namespace = Constants.XNAMESPACE)]
    public class VINVehicleRequestInfo : VehicleRequestInfo
    {
        public VINVehicleRequestInfo(RegistrationInfo vehicleRegistrationInfo, VehicleRequestSettings vehicleRequestSettings) : 
            base(vehicleRegistrationInfo, vehicleRequestSettings)
        {
            
        }
    }
}
