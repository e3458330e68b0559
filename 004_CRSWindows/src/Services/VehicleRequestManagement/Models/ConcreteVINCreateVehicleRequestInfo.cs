/*
 * Builds the VIN form of a VehicleRequestInfo from a caller's request details. The operation
 * service supplies the request settings asynchronously, the registration number becomes VIN
 * registration info through a builder, and the VIN request builder combines the two. The
 * constructor rejects a null operation service, so the field is never null after construction.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models;
using com.fennozo.BriviDex.Models.Builders;
using com.fennozo.BriviDex.Models.VRSReply;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public class ConcreteVINCreateVehicleRequestInfo : AbstractCreateVehicleRequestInfo
    {
        private readonly IVehicleRequestOperationBusinessService _vehicleRequestOperationBusinessService;

        public ConcreteVINCreateVehicleRequestInfo(IVehicleRequestOperationBusinessService vehicleRequestOperationBusinessService)
        {
            _vehicleRequestOperationBusinessService = vehicleRequestOperationBusinessService ?? throw new ArgumentNullException(nameof(vehicleRequestOperationBusinessService));
        }

        public override async Task<VehicleRequestInfo> CreateVehicleRequestInfoAsync(IRequestInfo requestInfo)
        {
            if (requestInfo == null)
                throw CRSException.Create(48352, new ArgumentNullException(nameof(requestInfo)));

            // Settings are awaited before the registration info is built, so an exception from the
            // settings call stops the build before any builder runs.
            VehicleRequestSettings vehicleRequestSettings = await _vehicleRequestOperationBusinessService.CreateVehicleRequestSettingsAsync(requestInfo);
            RegistrationInfo registrationInfo = CreateVINVehicleRegistrationInfo(requestInfo);

            return new VINVehicleRequestInfoBuilder()
                .SetVehicleRegistrationInfo(registrationInfo)
                .SetVehicleRequestSettings(vehicleRequestSettings)
                .Build();
        }

        private RegistrationInfo CreateVINVehicleRegistrationInfo(IRequestInfo requestInfo)
        {
            if (requestInfo == null)
                throw CRSException.Create(48354, new ArgumentNullException(nameof(requestInfo)));

            // Only RegistrationNumber is taken from the request; its Country plays no part in the
            // VIN registration info.
            return new VINRegistrationInfoBuilder()
                .SetVehicleRegistration(requestInfo.RegistrationNumber)
                .Build();
        }
    }
}
