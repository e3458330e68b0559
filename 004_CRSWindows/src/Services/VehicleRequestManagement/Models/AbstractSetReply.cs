/*
 * Base for types that accept a vehicle reply through SetReply.
 */
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public abstract class AbstractSetReply
    {
        public abstract void SetReply(IVehicleReply vehicleReply);
    }
}
