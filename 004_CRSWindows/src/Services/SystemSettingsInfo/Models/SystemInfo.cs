/*
 * Base record holding the integer Id shared by the region and language records.
 */
namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models
{
  public class SystemInfo
  {
    public int Id { get; set; }
  }
}
