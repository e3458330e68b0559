/*
 * Decides whether a VIN reply reports registration matches by comparing its request status code
 * with 8. A null reply still raises a CRSException even though the parameter is declared
 * non-nullable.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Models.VRSReply;
using System;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteVINHasRegistrationMatchesFound : AbstractHasRegistrationMatchesFound
    {
        public override bool HasRegistrationMatchesFound(IVehicleReply vehicleReply)
        {
            if (vehicleReply is null)
                throw CRSException.Create(48552, new ArgumentNullException(nameof(vehicleReply)));

            // A non-VIN reply, missing VINInfo or missing status each give a null code. A null
            // code is never equal to 8, so those cases return false.
            var statusCode = (vehicleReply as IVINReply)?.VINInfo?.RequestStatus?.StatusCode;

            return statusCode == 8;
        }
    }
}
