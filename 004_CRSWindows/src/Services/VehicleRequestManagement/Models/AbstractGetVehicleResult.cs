/*
 * Base for extracting vehicle results from a vehicle reply as Results<VehicleResult>; Errors holds
 * two null-reply codes starting at 48501.
 */
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public abstract class AbstractGetVehicleResult
    {
        protected enum Errors
        {
            LPGVR_VEHICLEREPLY_NULL = 48501,
            VINGVR_VEHICLEREPLY_NULL
        }

        public abstract Results<VehicleResult> GetVehicleResult(IVehicleReply vehicleReply);
    }
}
