/*
 * Base for request handlers keyed by licence plate. It gives derived classes a logger and the
 * required request operation service, and leaves ExecuteAsync abstract; that method maps an
 * IRequestInfo to a VehicleInfoReply.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;

/// <summary> Base class for all business services that handle VehicleRequest by license plate number </summary>
public abstract class
    AbstractLicensePlateRequestBusinessService : IVehicleRequestBusinessService
{
    #region Constructors

    public AbstractLicensePlateRequestBusinessService(
        ILogger<IVehicleRequestBusinessService> logger,
        IVehicleRequestOperationBusinessService
            vehicleRequestOperationBusinessService
    )
    {
        // Kept as the non-generic ILogger, so derived classes log through ALogger; unlike the
        // operation service, it is stored without a null check.
        this.ALogger = logger;
        VehicleRequestOperationBusinessService =
            vehicleRequestOperationBusinessService ??
            throw new ArgumentNullException(
                nameof(vehicleRequestOperationBusinessService)
            );
    }

    public IVehicleRequestOperationBusinessService
        VehicleRequestOperationBusinessService { get; }

    #endregion


    #region Properties

    public ILogger ALogger { get; }

    #endregion


    #region VehicleRequestBusinessService interface

    public abstract Task<VehicleInfoReply> ExecuteAsync(
        IRequestInfo requestInfo
    );

    #endregion
}
