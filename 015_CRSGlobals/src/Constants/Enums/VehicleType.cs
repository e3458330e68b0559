/*
 * Numbers eleven vehicle types from 1 to 11 with no gaps, each value set explicitly.
 */
namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum VehicleType
{
    /// <summary>
    /// No member is 0, so default(VehicleType) matches no declared type.
    /// </summary>
    VEHICLE_TYPE_CAR                  = 1,
    VEHICLE_TYPE_TRUCK                = 2,
    VEHICLE_TYPE_BUS                  = 3,
    VEHICLE_TYPE_SPECIAL              = 4,
    VEHICLE_TYPE_CAMPER               = 5,
    VEHICLE_TYPE_MOTOR                = 6,
    VEHICLE_TYPE_AGRICULTURAL_VEHICLE = 7,
    VEHICLE_TYPE_CONSTRUCTION_VEHICLE = 8,
    VEHICLE_TYPE_VESSEL               = 9,
    VEHICLE_TYPE_TRAILER              = 10,
    /// <summary>
    /// This is the highest value; a new member added after it without a value would become 12.
    /// </summary>
    VEHICLE_TYPE_ENERGY_STORAGE_SYSTEMS = 11,
}
