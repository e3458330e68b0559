/*
 * Reads the registration count from a reply when it is a VIN reply. A reply of another kind, or a
 * VIN reply with no VINInfo, gives null, while a null reply raises a CRSException wrapping
 * ArgumentNullException.
 */
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteVINGetNumberOfRegistrations : AbstractGetNumberOfRegistrations
    {
        public override uint? GetNumberOfRegistrations(IVehicleReply? vehicleReply)
        {
            if (vehicleReply is null)
                throw CRSException.Create(48402, new ArgumentNullException(nameof(vehicleReply)));

            return (vehicleReply as IVINReply)?.VINInfo?.RegistrationQuantity;
        }
    }
}
