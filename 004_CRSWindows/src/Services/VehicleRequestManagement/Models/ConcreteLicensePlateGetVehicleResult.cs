/*
 * Pulls the vehicle result list out of a reply when it is a license plate reply. Callers can then
 * handle plate replies through the shared AbstractGetVehicleResult type.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteLicensePlateGetVehicleResult : AbstractGetVehicleResult
    {
        public override Results<VehicleResult>? GetVehicleResult(IVehicleReply? vehicleReply)
        {
            if (vehicleReply is null)
                throw CRSException.Create(48501, new ArgumentNullException(nameof(vehicleReply)));

            // A null result can mean two things here: the reply is not a plate reply, or it is a
            // plate reply whose LicensePlateInfo is missing. Only a null reply itself is treated
            // as an error.
            if (vehicleReply is not ILicensePlateReply licensePlateReply)
                return default;

            return licensePlateReply.LicensePlateInfo?.Results;
        }
    }
}
