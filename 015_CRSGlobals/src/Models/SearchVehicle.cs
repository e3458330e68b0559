using CRS.Fennozo.Resources.Windows;

namespace com.fennozo.CRSGlobals.Models;

/// <summary>
/// Represents a vehicle entry used in search operations.
/// Provides standardized properties for normalized search.
/// </summary>
public class SearchVehicle
{
    /// <summary>
    /// Gets or sets the vehicle's make name.
    /// </summary>
    public string? MakeName { get; set; }

    /// <summary>
    /// Gets or sets the vehicle's model name.
    /// </summary>
    public string? ModelName { get; set; }

    /// <summary>
    /// Gets or sets the vehicle type identifier.
    /// </summary>
    public int VehicleType { get; set; }

    /// <summary>
    /// Gets or sets the normalized lowercase item description for search optimization.
    /// </summary>
    public string? NormalizedItemDescription { get; set; }

    /// <summary>
    /// Gets the formatted search item description (Make - Model).
    /// </summary>
    public string? SearchItemDescription { get { return $"{this.MakeName} - {this.ModelName}"; } }

    /// <summary>
    /// Gets the standardized category name associated with the vehicle type.
    /// </summary>
    public string? CategoryName
    {
        get
        {
            // Codes 1 to 11 map to menu captions. Any other value, including 0 for a vehicle whose
            // type was never set, gives the unknown-type text. This is a plain int, distinct from
            // the VehicleType enum used by Vehicle.
            switch (this.VehicleType)
            {
                case 1:
                    return Resource.MENU_ITEM_CARS_VANS;
                case 2:
                    return Resource.MENU_ITEM_TRUCKS;
                case 3:
                    return Resource.MENU_ITEM_BUSES;
                case 4:
                    return Resource.MENU_ITEM_SPECIAL_VEHICLES;
                case 5:
                    return Resource.MENU_ITEM_CAMPERS;
                case 6:
                    return Resource.MENU_ITEM_MOTORS;
                case 7:
                    return Resource.MENU_ITEM_AGRICULTURAL_VEHICLES;
                case 8:
                    return Resource.MENU_ITEM_CONSTRUCTION_VEHICLES;
                case 9:
                    return Resource.MENU_ITEM_VESSELS;
                case 10:
                    return Resource.MENU_ITEM_TRAILERS;
                case 11:
                    return Resource.MENU_ITEM_ENERGY_STORAGE_SYSTEMS;
                default:
                    return Resource.VEHICLE_TYPE_UNKNOWN;
            }
        }
    }
}
