/*
 * Base for answering whether a vehicle reply found registration matches; Errors holds two
 * null-reply codes starting at 48551.
 */
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public abstract class AbstractHasRegistrationMatchesFound
    {
        protected enum Errors
        {
            LPHRMF_VEHICLEREPLY_NULL = 48551,
            VINHRMF_VEHICLREPLY_NULL
        }

        public abstract bool HasRegistrationMatchesFound(IVehicleReply vehicleReply);
    }
}
