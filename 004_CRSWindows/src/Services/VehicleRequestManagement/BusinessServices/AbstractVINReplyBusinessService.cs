/*
 * Base for reply handlers keyed by VIN, mirroring the licence-plate reply base. It holds the
 * required reply operation service and leaves ExecuteAsync, which maps an IVehicleReply to a
 * VehicleInfoReply, to derived classes.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;

public abstract class AbstractVINReplyBusinessService
    : IVehicleReplyBusinessService
{
    #region Fields, Enum, Properties

    /// <summary>
    /// Protected code that derived classes can use for a null reply; its value differs from the
    /// licence-plate reply base's.
    /// </summary>
    protected enum Errors
    {
        EXECUTEASYNC_VEHICLEREPLY_NULL = 48651,
    }

    #endregion


    #region Constructors

    public AbstractVINReplyBusinessService(
        IVehicleReplyOperationBusinessService
            vehicleReplyOperationBusinessService
    )
    {
        VehicleReplyOperationBusinessService =
            vehicleReplyOperationBusinessService ??
            throw new ArgumentNullException(
                nameof(vehicleReplyOperationBusinessService)
            );
    }

    public IVehicleReplyOperationBusinessService
        VehicleReplyOperationBusinessService { get; }

    #endregion


    #region VehicleReplyBusinessService interface

    public abstract Task<VehicleInfoReply> ExecuteAsync(
        IVehicleReply vehicleReply
    );

    #endregion
}
