/*
 * License plate request whose only addition to VehicleRequestInfo is the XmlRoot, which makes the
 * generated document's root element lp_request.
 */
using System.Xml.Serialization;
using com.fennozo.BriviDex.Models;

namespace com.fennozo.BriviDex.Models
{
    [XmlRoot(Constants.XE_REQUEST_LICENSE_PLATE, Namespace = Constants.XNAMESPACE)]
    public class LicensePlateVehicleRequestInfo : VehicleRequestInfo
    {
        public LicensePlateVehicleRequestInfo(RegistrationInfo vehicleRegistrationInfo, VehicleRequestSettings vehicleRequestSettings) : 
            base(vehicleRegistrationInfo, vehicleRequestSettings)
        {
            
        }
    }
}
