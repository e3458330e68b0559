/*
 * Reads the request status from a reply, but only when the reply is a license plate reply. A reply
 * of any other kind gives null, and a null reply raises a CRSException that wraps
 * ArgumentNullException.
 */
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteLicensePlateGetRequestStatus : AbstractGetRequestStatus
    {
        public override RequestStatus? GetRequestStatus(IVehicleReply? vehicleReply)
        {
            if (vehicleReply is null)
                throw CRSException.Create(48451, new ArgumentNullException(nameof(vehicleReply)));

            // Other reply kinds return null instead of throwing. A plate reply with no
            // LicensePlateInfo also falls through to null.
            if (vehicleReply is not ILicensePlateReply licensePlateReply)
                return default;

            return licensePlateReply.LicensePlateInfo?.RequestStatus;
        }
    }
}
