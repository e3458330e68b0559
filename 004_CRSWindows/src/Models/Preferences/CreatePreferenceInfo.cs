/*
 * Carries the product edition selected when a preference is created.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models.Preferences
{
  public class CreatePreferenceInfo
  {
    public CRSProduct Edition { get; set; }
  }
}
