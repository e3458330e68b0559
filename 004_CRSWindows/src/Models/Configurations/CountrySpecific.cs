/*
 * Country-related presets: nullable feature switches, a server collection and the Belgium
 * settings.
 */
using com.fennozo.CRS.Windows.Models.Configurations;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class CountrySpecific
  {
    public CountrySpecific()
    {
      // Starts as an empty set, so a new instance has a non-null Servers until it is reassigned.
      this.Servers = new HashSet<Server>();
    }

    public bool? EnableNumberPlate { get; set; }
    public bool? EnableVIN { get; set; }
    public bool? EnableCRSID { get; set; }
    public bool? EnableOEMID { get; set; }
    public bool? ShowUKIdentifier { get; set; }
    public ICollection<Server> Servers { get; set; }
    public BelgiumCustomSettings BelgiumCustomSettings { get; set; }
  }
}
