/*
 * Maps body style names between the local and global models. An empty local name becomes a display
 * placeholder, and either placeholder turns back into an empty name.
 */
using com.fennozo.CRSGlobals.Models;
using global::CRS.Fennozo.Resources.Windows;
using LocalModels = com.fennozo.CRSData.Local.Models;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices.LocalMappers;

internal static class BodyStyleInfoEx
{
    /// <summary>
    /// A null or empty name becomes the empty-style caption unless the count is exactly 1, in which
    /// case it becomes a single space. Whitespace-only names pass through unchanged.
    /// </summary>
    public static BodyStyleInfo ToCrsGlobalBodyStyleInfo(this LocalModels.BodyStyleInfo bodyStyleInfo, int bodyStyleInfoCount)
    {
        return new BodyStyleInfo(bodyStyleInfo.Name is null or ""
                ? bodyStyleInfoCount != 1
                    ? Resource.EMPTY_STYLE_INFO_CAPTION
                    : " "
                : bodyStyleInfo.Name
        );
    }

    /// <summary>
    /// Converts the <see cref="BodyStyleInfo" /> instance to a <see cref="LocalModels.BodyStyleInfo" /> instance
    /// </summary>
    /// <param name="extraModelInfo">The <see cref="BodyStyleInfo" /> that will be converted</param>
    /// <returns>The new <see cref="LocalModels.BodyStyleInfo" /> instance</returns>
    public static LocalModels.BodyStyleInfo ToCrsDataLocalBodyStyleInfo(this BodyStyleInfo extraModelInfo)
    {
        // Both placeholders map back to empty: the caption matches by comparison, and the single
        // space fails the whitespace test. So a null name with any count returns as "".
        var bodyStyleInfo = extraModelInfo.BodyStyleInfoName is { } extraModelInfoName
                            && !string.IsNullOrWhiteSpace(extraModelInfoName)
                            && extraModelInfoName != Resource.EMPTY_STYLE_INFO_CAPTION
            ? extraModelInfoName
            : string.Empty;

        return new LocalModels.BodyStyleInfo
        {
            Name = bodyStyleInfo
        };
    }
}
