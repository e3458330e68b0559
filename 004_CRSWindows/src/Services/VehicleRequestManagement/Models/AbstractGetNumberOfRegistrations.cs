/*
 * Base for reading how many registrations a vehicle reply holds, as a nullable count; Errors holds
 * two null-reply codes from 48401.
 */
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public abstract class AbstractGetNumberOfRegistrations
    {
        protected enum Errors
        {
            LPGNOR_VEHICLEREPLY_NULL = 48401,
            VINGNOR_VEHICLEREPLY_NULL
        }

        public abstract uint? GetNumberOfRegistrations(IVehicleReply vehicleReply);
    }
}
