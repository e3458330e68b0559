using com.fennozo.CRSGlobals.Models;
using global::CRS.Fennozo.Resources.Windows;
using LocalModels = com.fennozo.CRSData.Local.Models;

namespace com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices.LocalMappers;

internal static class ModelInfoEx
{
    public static ModelInfo ToCrsGlobalModelInfo(
        this LocalModels.ModelInfo modelInfo,
        int modelInfoCount)
    {
        // With no name, count 1 yields " " and any other count yields EMPTY_MODEL_INFO_CAPTION.
        return new ModelInfo(modelInfo.Name is null or ""
            ? modelInfoCount != 1
                ? Resource.EMPTY_MODEL_INFO_CAPTION
                : " "
            : modelInfo.Name
        );
    }

    /// <summary>
    /// Converts the <see cref="ModelInfo" /> instance to a <see cref="LocalModels.ModelInfo" /> instance
    /// </summary>
    /// <param name="modelInfo">The <see cref="ModelInfo" /> that will be converted</param>
    /// <returns>The new <see cref="LocalModels.ModelInfo" /> instance</returns>
    public static LocalModels.ModelInfo ToCrsDataLocalModelInfo(this ModelInfo modelInfo)
    {
        // Whitespace or the caption stored as empty reverses the placeholders from
        // ToCrsGlobalModelInfo.
        return new LocalModels.ModelInfo
        {
            Name = modelInfo.ModelInfoName is var name and not null &&
                   !string.IsNullOrWhiteSpace(name) &&
                   name != Resource.EMPTY_MODEL_INFO_CAPTION
                   ? name
                   : string.Empty
        };
    }
}
