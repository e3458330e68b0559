/*
 * Extracts the vehicle result list from a reply when it is a VIN reply. It mirrors the license
 * plate version, so both reply kinds can be handled through AbstractGetVehicleResult.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteVINGetVehicleResult : AbstractGetVehicleResult
    {
        public override Results<VehicleResult>? GetVehicleResult(IVehicleReply? vehicleReply)
        {
            if (vehicleReply is null)
                throw CRSException.Create(48502, new ArgumentNullException(nameof(vehicleReply)));

            // Returns null when the reply is not a VIN reply or carries no VINInfo; only a null
            // reply throws.
            if (vehicleReply is not IVINReply vinReply)
                return default;

            return vinReply.VINInfo?.Results;
        }
    }
}
