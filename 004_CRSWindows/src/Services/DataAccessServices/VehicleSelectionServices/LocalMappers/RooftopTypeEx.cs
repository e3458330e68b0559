/*
 * Converts rooftop type names between the local and global models. A missing local name becomes a
 * placeholder on the way out and an empty name on the way back.
 */
using com.fennozo.CRSGlobals.Models;
using global::CRS.Fennozo.Resources.Windows;
using LocalModels = com.fennozo.CRSData.Local.Models;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices.LocalMappers;

internal static class RooftopTypeEx
{
    /// <summary>
    /// Null or "" with a count other than 1 shows the empty rooftop caption. With a count of 1 it
    /// shows a single space, and any other name is kept.
    /// </summary>
    public static RooftopType ToCrsGlobalRooftopType(this LocalModels.RooftopType rooftopType, int rooftopTypeCount)
    {
        return new RooftopType(rooftopType.Name is null or ""
                ? rooftopTypeCount != 1
                    ? Resource.EMPTY_ROOF_INFO_TYPE
                    : " "
                : rooftopType.Name
        );
    }

    /// <summary>
    /// Converts the <see cref="RooftopType" /> instance to a <see cref="LocalModels.RooftopType" /> instance
    /// </summary>
    /// <param name="rooftopType">The <see cref="RooftopType" /> that will be converted</param>
    /// <returns>The new <see cref="LocalModels.RooftopType" /> instance</returns>
    public static LocalModels.RooftopType ToCrsDataLocalRooftopType(this RooftopType rooftopType)
    {
        // The caption, a blank or a null name all map to "", so both placeholders from the method
        // above round-trip to an empty name.
        var rooftop = rooftopType.RooftopName is { } rooftopName &&
                      !string.IsNullOrWhiteSpace(rooftopName) &&
                      rooftopName != Resource.EMPTY_ROOF_INFO_TYPE
            ? rooftopName
            : string.Empty;

        return new LocalModels.RooftopType
        {
            Name = rooftop
        };
    }
}
