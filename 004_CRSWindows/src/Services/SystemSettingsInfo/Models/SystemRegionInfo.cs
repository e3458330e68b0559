/*
 * Region record that adds a single region string to the inherited Id.
 */
namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models
{
  public class SystemRegionInfo : SystemInfo
  {
    public string Region { get; set; }
  }
}
