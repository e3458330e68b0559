/*
 * Loads and saves a VehicleListResult of favourite vehicles synchronously.
 */
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.Services
{
    public interface ICRSVehicleFavouriteService
    {
        VehicleListResult Load();
        void Save(VehicleListResult vehiclelist);
    }
}
