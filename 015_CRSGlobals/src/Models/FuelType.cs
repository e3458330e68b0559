/*
 * Holds a fuel name and its translated form. ToString returns the untranslated FuelName, not
 * TranslatedFuelName.
 */
namespace com.fennozo.CRSGlobals.Models;

public class FuelType
{
    private string _fuelName;
    
    public string FuelName
    {
        get => _fuelName;
        set => _fuelName = value;
    }

    public string TranslatedFuelName { get; set; }

    public FuelType(string fuelName, string translatedFuelName)
    {
        _fuelName = fuelName;
        TranslatedFuelName = translatedFuelName;
    }

    public override string ToString()
    {
        return _fuelName;
    }
}
