/*
 * Describes one country the VIS features support, with its actions, plate regex and plate code.
 * The parameterless constructor fills in empty strings, the default CRSCountry and a new empty
 * action list.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models
{
    public sealed record VisSupportedCountry(string CountryName, CRSCountry CountryId, List<VisAction> VisActions, string ValidPlateRegexPattern, string CountryPlateCode)
    {
        public VisSupportedCountry() : this(string.Empty, default, new List<VisAction>(), "", "")
        {
        }
    }
}
