/*
 * Holds fuel type letters and turns them into localized descriptions joined by " + ". For example,
 * the letters D and E give the FT_DIESEL text, then " + ", then the FT_ELECTRIC text.
 */
namespace com.fennozo.CRSGlobals.Models;

public class VrsFuelType
{
    public string[] VrsFuelTypeLetters { get; set; } = [];

    public static string MapFuelTypeLetterToFuelTypeDescription(string fuelTypeLetter)
    {
        // The map is rebuilt on every call and its keys are case-sensitive, so "d", null or any
        // unlisted letter resolves to FT_UNKNOWN.
        var vrsFuelTypeMapping = new Dictionary<string, string>
        {
            { "E", CRS.Fennozo.Resources.Windows.Resource.FT_ELECTRIC },
            { "G", CRS.Fennozo.Resources.Windows.Resource.FT_LPG },
            { "H", CRS.Fennozo.Resources.Windows.Resource.FT_CNG },
            { "C", CRS.Fennozo.Resources.Windows.Resource.FT_LNG },
            { "W", CRS.Fennozo.Resources.Windows.Resource.FT_HYDROGEN },
            { "A", CRS.Fennozo.Resources.Windows.Resource.FT_ALCOHOL },
            { "B", CRS.Fennozo.Resources.Windows.Resource.FT_GAS },
            { "D", CRS.Fennozo.Resources.Windows.Resource.FT_DIESEL },
        };

        return vrsFuelTypeMapping.TryGetValue(fuelTypeLetter ?? string.Empty, out var description)
            ? description
            : CRS.Fennozo.Resources.Windows.Resource.FT_UNKNOWN; // Fallback for unrecognized codes
    }

    /// <summary>
    /// A null letter array yields an empty string.
    /// </summary>
    public override string ToString() =>
        string.Join(" + ", VrsFuelTypeLetters?.Select(MapFuelTypeLetterToFuelTypeDescription) ?? []);
}
