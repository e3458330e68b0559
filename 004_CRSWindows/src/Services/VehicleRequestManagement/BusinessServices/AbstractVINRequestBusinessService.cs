/*
 * Base for VIN request handlers. It requires a request operation service, which derived classes
 * read through the property, and leaves ExecuteAsync abstract; that method maps an IRequestInfo to
 * a VehicleInfoReply. Unlike the licence-plate request base, it takes no logger.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;

/// <summary> Base class for all business services that handle VINRequest </summary>
public abstract class
    AbstractVINRequestBusinessService : IVehicleRequestBusinessService
{
    #region Fields, Enum, Properties

    /// <summary>
    /// Protected code that derived classes can use when the request info passed to ExecuteAsync is
    /// null.
    /// </summary>
    protected enum Errors
    {
        EXECUTEASYNC_REQUESTINFO_NULL = 48701,
    }

    #endregion


    #region Constructors

    public AbstractVINRequestBusinessService(
        IVehicleRequestOperationBusinessService
            vehicleRequestOperationBusinessService
    )
    {
        VehicleRequestOperationBusinessService =
            vehicleRequestOperationBusinessService ??
            throw new ArgumentNullException(
                nameof(vehicleRequestOperationBusinessService)
            );
    }

    public IVehicleRequestOperationBusinessService
        VehicleRequestOperationBusinessService { get; }

    #endregion


    #region VehicleRequestBusinessService interface

    public abstract Task<VehicleInfoReply> ExecuteAsync(
        IRequestInfo requestInfo
    );

    #endregion
}
