/*
 * Converts extra model names between the local and global models. It swaps a missing local name
 * for a placeholder, and swaps the placeholder back for an empty name.
 */
using com.fennozo.CRSGlobals.Models;
using global::CRS.Fennozo.Resources.Windows;
using LocalModels = com.fennozo.CRSData.Local.Models;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices.LocalMappers;

internal static class ExtraModelInfoEx
{
    /// <summary>
    /// Null or "" yields the empty-extra-model caption when the count is not 1, including a count
    /// of 0; a count of exactly 1 yields " ". Other names, even whitespace, are kept.
    /// </summary>
    public static ExtraModelInfo ToCrsGlobalExtraModelInfo(
        this LocalModels.ExtraModelInfo extraModelInfo,
        int extraModelInfoCount)
    {
        return new ExtraModelInfo(extraModelInfo.Name is null or ""
            ? extraModelInfoCount != 1
                ? Resource.EMPTY_EXTRA_MODEL_INFO_CAPTION
                : " "
            : extraModelInfo.Name);
    }

    /// <summary>
    /// Converts the <see cref="ExtraModelInfo" /> instance to a <see cref="LocalModels.ExtraModelInfo" /> instance
    /// </summary>
    /// <param name="extraModelInfo">The <see cref="ExtraModelInfo" /> that will be converted</param>
    /// <returns>The new <see cref="LocalModels.ExtraModelInfo" /> instance</returns>
    public static LocalModels.ExtraModelInfo ToCrsDataLocalExtraModelInfo(this ExtraModelInfo extraModelInfo)
    {
        // Returns "" for null, whitespace or the caption. For example, count 3 with a null name
        // gives the caption, which returns here as "".
        return new LocalModels.ExtraModelInfo
        {
            Name = extraModelInfo.ExtraModelInfoName is var name and not null &&
                   !string.IsNullOrWhiteSpace(name) &&
                   name != Resource.EMPTY_EXTRA_MODEL_INFO_CAPTION
                   ? name
                   : string.Empty
        };
    }
}
