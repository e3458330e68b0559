using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    /// <summary>
    /// Gives current availability and bandwidth as properties, plus a change event with explicit
    /// register and unregister calls.
    /// </summary>
    public interface INetworkStatusHelperFunctions : IGlobalHelperFunctions
    {
        /// <summary>
        /// Event that is fired if the network  status changes.
        /// </summary>
        event NWStatusChangedEventHandler NWStatusChanged;
        InternetAvailability InternetAvailable { get; }
        ConnectivityLevel BandWidth { get; }
        void RegisterForNetworkStatusChangeNotification();
        void UnRegisterForNetworkStatusChangeNotification();
    }
}
