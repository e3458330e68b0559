/*
 * Pairs one region record with one language record as a single settings value.
 */
namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models
{
  public class RegionalSystemSettings
  {
    public SystemRegionInfo RegionInfo { get; set; }
    public SystemLanguageInfo LanguageInfo { get; set; }
  }
}
