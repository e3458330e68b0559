/*
 * Registration data for a vehicle: registration number, weight, update version and fuel type. The
 * fuel type has two sources: a VrsFuelType built from letters wins when it is set, and assigning
 * the FuelType string clears it.
 */
namespace com.fennozo.CRSGlobals.Models;

public sealed class VehicleRegistrationInfo
{
    private string _reg_nr;
    private string _fuel_type;

    public string RegNr
    {
        get { return this._reg_nr; }
        set { this._reg_nr = value; }
    }

    public string FuelType
    {
        // An empty letter array gives an empty string, not null, so the stored string is not used
        // then.
        get { return VrsFuelType?.ToString() ?? this._fuel_type; }
        set { VrsFuelType = null; this._fuel_type = value; }
    }

    private uint? _weightInKg;
    public uint? WeightInKg
    {
        get
        {
            return _weightInKg;
        }
        set
        {
            _weightInKg = value;
        }
    }

    public Version VehicleGraphicUpdVersion { get; set; }
    public VrsFuelType VrsFuelType { get; set; }

    public VehicleRegistrationInfo()
    {
    }

    public VehicleRegistrationInfo(VrsFuelType vrsFuelType)
    {
        VrsFuelType = vrsFuelType;
    }
}
