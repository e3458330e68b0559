/*
 * Base for reply handlers keyed by licence plate. It holds the required reply operation service
 * and leaves ExecuteAsync, which turns an IVehicleReply into a VehicleInfoReply, to each derived
 * class.
 */
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.BriviDex.Models.VRSReply;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;

public abstract class
    AbstractLicensePlateReplyBusinessService : IVehicleReplyBusinessService
{
    #region Fields, Enum, Properties

    /// <summary>
    /// Protected so derived classes can report a null reply with this code; its value differs from
    /// the VIN reply base's.
    /// </summary>
    protected enum Errors
    {
        EXECUTEASYNC_VEHICLEREPLY_NULL = 48601,
    }

    #endregion


    #region Constructors

    /// <summary>
    /// Throws ArgumentNullException at construction, so derived classes can rely on the property
    /// being non-null.
    /// </summary>
    public AbstractLicensePlateReplyBusinessService(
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
