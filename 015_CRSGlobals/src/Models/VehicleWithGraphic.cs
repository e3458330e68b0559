/*
 * Vehicle extended with an init-only graphic and fuel type, both set at construction.
 */
namespace com.fennozo.CRSGlobals.Models;

public sealed class VehicleWithGraphic : Vehicle
{
    public VehicleGraphic VehicleGraphic { get; init; }
    public FuelType FuelType { get; init; }
    public VehicleWithGraphic() :
        base()
    {
    }
}
