/*
 * Language record that adds language, culture and two-letter code strings to the inherited Id.
 */
namespace com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models
{
  public class SystemLanguageInfo : SystemInfo
  {
    public string Language { get; set; }
    public string Culture { get; set; }
    public string TwoLetterISO { get; set; }
  }
}
