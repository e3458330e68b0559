/*
 * Base for deriving a RequestStatus from a vehicle reply; Errors holds two null-reply codes
 * starting at 48451.
 */
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public abstract class AbstractGetRequestStatus
    {
        protected enum Errors
        {
            LPGRS_VEHICLEREPLY_NULL = 48451,
            VINGRS_VEHICLEREPLY_NULL
        }

        public abstract RequestStatus GetRequestStatus(IVehicleReply vehicleReply);
    }
}
