using com.fennozo.CRS.Windows.Services.Reachability;

namespace com.fennozo.CRS.Windows.Services
{
    /// <summary>
    /// Handles <see cref="IFennozoWebServicesAvailabilityBusinessService.ServicesChanged"/>.
    /// </summary>
    public delegate void FennozoWebServicesAvailabilityChangedEventHandler(object sender, FennozoWebServicesAvailabilityChangedEventArgs e);
}
