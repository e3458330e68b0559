namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public interface IConcreteLicensePlateReplyBusinessService : IVehicleReplyBusinessService
    {
    }
}
