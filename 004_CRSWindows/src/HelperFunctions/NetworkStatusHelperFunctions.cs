/*
 * Tracks whether a network is available and how much bandwidth the machine's active interfaces
 * offer, and raises NWStatusChanged when availability changes. The constructor takes a first
 * snapshot of both values. After RegisterForNetworkStatusChangeNotification, system network events
 * keep them current until UnRegisterForNetworkStatusChangeNotification disposes the subscriptions.
 * Bandwidth comes from mapping each up, non-loopback interface to a connection type, then either
 * treating wired, Wi-Fi or WiMAX as high bandwidth or grading the reported speeds. Only
 * availability changes raise the event; address changes just recompute BandWidth, which the next
 * event carries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Services.Reachability.Models;
using com.fennozo.CRSData.Local.Extentions;
using Microsoft.Extensions.Logging;
using ReactiveUI;

namespace com.fennozo.CRS.Windows.HelperFunctions;

public class NetworkStatusHelperFunctions : GlobalHelperFunctions,
    INetworkStatusHelperFunctions
{
    private readonly ICheckFennozoServicesReachabilityBusinessService
        _checkFennozoServicesReachabilityBusinessService;

    /// <summary>
    /// Holds both event subscriptions so that unregistering can dispose them together.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    public NetworkStatusHelperFunctions(
        ILogger<NetworkStatusHelperFunctions> logger,
        ICheckFennozoServicesReachabilityBusinessService checkFennozoServicesReachabilityBusinessService)
        : base(logger)
    {
        _checkFennozoServicesReachabilityBusinessService =
            checkFennozoServicesReachabilityBusinessService ??
            throw new ArgumentNullException(nameof(checkFennozoServicesReachabilityBusinessService));

        // These values are a snapshot taken at construction; afterwards they change only through
        // the subscriptions set up in RegisterForNetworkStatusChangeNotification.
        InternetAvailable = GetIsNetworkAvailable();
        var connectionTypes = GetConnectivityTypes();
        LogConnectivityTypes(connectionTypes);
        BandWidth = GetBandWidth(connectionTypes);
    }

    public InternetAvailability InternetAvailable { get; private set; }

    public ConnectivityLevel BandWidth { get; private set; }

    public ObservableCollection<FennozoServiceModel> FennozoServices { get; private set; }

    public ConnectionType NetworkConnectionType { get; private set; }

    private static InternetAvailability GetIsNetworkAvailable()
    {
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            return InternetAvailability.UNAVAILABLE;
        }

        return InternetAvailability.AVAILABLE;
    }


    /// <summary>
    /// Groups the platform interface types into the app's connection types; Desktop, WiFi and Wimax
    /// are the ones later treated as high bandwidth.
    /// </summary>
    private static ConnectionType ToConnectionType(NetworkInterface networkInterface)
    {
        switch (networkInterface.NetworkInterfaceType)
        {
            case (NetworkInterfaceType.Ethernet):
            case (NetworkInterfaceType.TokenRing):
            case (NetworkInterfaceType.Ethernet3Megabit):
            case (NetworkInterfaceType.GenericModem):
            case (NetworkInterfaceType.FastEthernetT):
            case (NetworkInterfaceType.FastEthernetFx):
            case (NetworkInterfaceType.IPOverAtm):
            case (NetworkInterfaceType.GigabitEthernet):
            {
                return ConnectionType.Desktop;
            }

            case (NetworkInterfaceType.Unknown):
            case (NetworkInterfaceType.Fddi):
            case (NetworkInterfaceType.BasicIsdn):
            case (NetworkInterfaceType.PrimaryIsdn):
            case (NetworkInterfaceType.Ppp):
            case (NetworkInterfaceType.Loopback):
            case (NetworkInterfaceType.Slip):
            case (NetworkInterfaceType.Atm):
            case (NetworkInterfaceType.Isdn):
            case (NetworkInterfaceType.AsymmetricDsl):
            case (NetworkInterfaceType.RateAdaptDsl):
            case (NetworkInterfaceType.SymmetricDsl):
            case (NetworkInterfaceType.VeryHighSpeedDsl):
            case (NetworkInterfaceType.Tunnel):
            case (NetworkInterfaceType.MultiRateSymmetricDsl):
            case (NetworkInterfaceType.HighPerformanceSerialBus):
            {
                return ConnectionType.Other;
            }

            case (NetworkInterfaceType.Wireless80211):
            {
                return ConnectionType.WiFi;
            }

            case (NetworkInterfaceType.Wman):
            {
                return ConnectionType.Wimax;
            }

            case (NetworkInterfaceType.Wwanpp):
            case (NetworkInterfaceType.Wwanpp2):
            {
                return ConnectionType.Cellular;
            }
        }

        // Any interface type not listed above also maps to Other.
        return ConnectionType.Other;
    }

    /// <summary>
    /// Gets the <see cref="List{T}"/> of <see cref="ValueTuple{T1, T2}"/> that represents a <see cref="ConnectionType"/> and its bandwidth in (bits/s).
    /// </summary>
    /// <returns>The <see cref="List{T}"/> of <see cref="ValueTuple{T1, T2}"/> that represents a <see cref="ConnectionType"/> and its bandwidth in (bits/s)..</returns>
    private static List<(ConnectionType activeConnectionType, long bandwidth)> GetConnectivityTypes()
    {
        // Only interfaces that are up count, so a disconnected adapter is ignored. Speed is the
        // interface's reported speed in bits per second.
        return NetworkInterface.GetAllNetworkInterfaces()
            .Where(networkInterface =>
                networkInterface.OperationalStatus == OperationalStatus.Up &&
                networkInterface.NetworkInterfaceType !=
                NetworkInterfaceType.Loopback) // Ignore the LOOPBACK interface, we want real networks.
            .Select(networkinterface => (ToConnectionType(networkinterface), (long)networkinterface.Speed))
            .ToList();
    }

    /// <summary>
    /// Judges by connection type alone and never reads the bandwidth element, so even a slow
    /// Ethernet link counts as high.
    /// </summary>
    private static bool ContainsHighBandWidth((ConnectionType activeConnectionType, long bandwidth) connectivityType)
    {
        return connectivityType.activeConnectionType == ConnectionType.Desktop ||
               connectivityType.activeConnectionType == ConnectionType.WiFi ||
               connectivityType.activeConnectionType == ConnectionType.Wimax;
    }

    /// <summary>
    /// One high-bandwidth type anywhere decides HIGH_BANDWIDTH; otherwise the speeds of all listed
    /// interfaces are graded. For example, a single Cellular interface at 2,000,000 bits/s gives
    /// LOW_BANDWITH, and an empty list gives NONE.
    /// </summary>
    private static ConnectivityLevel GetBandWidth(
        List<(ConnectionType activeConnectionType, long bandwidth)> connectivities)
    {
        return !connectivities.Any(ContainsHighBandWidth)
            ? FromBandWidths(
                connectivities.Select(connectivityType => connectivityType.bandwidth))
            : ConnectivityLevel.HIGH_BANDWIDTH;
    }


    /// <summary>
    /// Writes one line per interface, then a summary using the same type test as GetBandWidth, so
    /// the log explains the level chosen.
    /// </summary>
    private void LogConnectivityTypes(List<(ConnectionType activeConnectionType, long bandwidth)> connectivities)
    {
        foreach (var (activeConnectionType, bandwidth) in connectivities)
        {
            var logMessage = $"activeConnectionType: {activeConnectionType}, bandwidth: {bandwidth}";
            ALogger.LogInformation(logMessage);
        }

        if (connectivities.Any(ContainsHighBandWidth))
        {
            ALogger.LogInformation(
                " activeConnectionTypes included Desktop, Wifi or Wimax. HIGH_BBANDWITH set.");
        }
        else
        {
            ALogger.LogInformation(
                " activeConnectionTypes did NOT included Desktop, Wifi or Wimax.");
        }
    }

    /// <summary>
    /// Each call adds two new subscriptions to disposables. Both handlers run on whatever thread
    /// raises the NetworkChange event, which need not be the UI thread.
    /// </summary>
    public void RegisterForNetworkStatusChangeNotification()
    {
        var calculateClasses = Observable.FromEventPattern<NetworkAddressChangedEventHandler, EventArgs>(
            h => NetworkChange.NetworkAddressChanged += h,
            h => NetworkChange.NetworkAddressChanged -= h);

        Observable.FromEventPattern<NetworkAvailabilityChangedEventHandler, NetworkAvailabilityEventArgs>(
            h => NetworkChange.NetworkAvailabilityChanged += h,
            h => NetworkChange.NetworkAvailabilityChanged -= h).Subscribe(e =>
        {
            ALogger.LogInformation("networkAvailabilityChanged");

            // Availability comes from the event arguments rather than a new poll, and the event is
            // raised with the BandWidth currently held.
            InternetAvailable =
                e.EventArgs.IsAvailable ? InternetAvailability.AVAILABLE : InternetAvailability.UNAVAILABLE;
            ALogger.LogInformation($"InternetAvailable: {InternetAvailable}");
            OnNetworkStatusChanged();
        }).DisposeWith(disposables);

        calculateClasses.Subscribe(e =>
        {
            // An address change re-reads all interfaces and updates BandWidth without raising
            // NWStatusChanged.
            var connectionTypes = GetConnectivityTypes();
            ALogger.LogInformation("networkAddressChanged");
            LogConnectivityTypes(connectionTypes);
            BandWidth = GetBandWidth(connectionTypes);
        }).DisposeWith(disposables);
    }

    public void UnRegisterForNetworkStatusChangeNotification()
    {
        ALogger.LogInformation("UnRegisterForNetworkStatusChangeNotification called");
        
        if (!disposables.IsDisposed)
        {
            // Clear disposes the subscriptions but keeps the container usable, so registering
            // again afterwards works; a container that is already disposed is left alone.
            disposables.Clear();
        }
    }

    #region event

    public event NWStatusChangedEventHandler? NWStatusChanged;

    /// <summary>
    /// An exception thrown by any subscriber is wrapped in a CRSException with code 44502 and
    /// rethrown to the caller. For availability changes, that caller is the Rx subscription
    /// callback.
    /// </summary>
    internal void OnNetworkStatusChanged()
    {
        try
        {
            NWStatusChanged?.Invoke(this, new NWStatusChangedEventArgs(InternetAvailable, BandWidth));
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.NETWORKSTATUSHELPERFUNCTIONS_ONNETWORKSTATUSCHANGED_GENERAL_EXCEPTION,
                e);
        }
    }

    #endregion

    /// <summary>
    /// Grades speeds in bits per second against 5,500,000. Any speed above it gives HIGH_BANDWIDTH;
    /// otherwise any positive speed below it gives LOW_BANDWITH, and only zeros or an empty list
    /// give NONE. For example, speeds 0 and 1,000,000 give LOW_BANDWITH.
    /// </summary>
    private static ConnectivityLevel FromBandWidths(IEnumerable<long> bandWidths)
    {
        var bws = bandWidths;
        if (bws.Any(b => b > 5500000))
        {
            return ConnectivityLevel.HIGH_BANDWIDTH;
        }

        if (bws.Any(b => b > 0 && b < 5500000))
        {
            return ConnectivityLevel.LOW_BANDWITH;
        }

        return ConnectivityLevel.NONE;
    }

    /// <summary>
    /// Numeric codes passed to CRSException.Create.
    /// </summary>
    private enum Errors
    {
        NETWORKSTATUSHELPERFUNCTIONS_REGISTERFORNETWORKSTATUSCHANGENOTIFICATION_GENERAL_ERROR = 44501,
        NETWORKSTATUSHELPERFUNCTIONS_ONNETWORKSTATUSCHANGED_GENERAL_EXCEPTION = 44502
    }
}

/// <summary>
/// Carries the availability and bandwidth held at the moment the event was raised.
/// </summary>
public class NWStatusChangedEventArgs : EventArgs
{
    public NWStatusChangedEventArgs(InternetAvailability internetAvailable, ConnectivityLevel bandWidth)
    {
        // Enum values that IsDefined reports as undefined are rejected with
        // ArgumentOutOfRangeException before any property is set.
        if (!internetAvailable.IsDefined()) throw new ArgumentOutOfRangeException(nameof(internetAvailable));

        if (!bandWidth.IsDefined()) throw new ArgumentOutOfRangeException(nameof(bandWidth));

        InternetAvailable = internetAvailable;
        BandWidth = bandWidth;
    }

    public InternetAvailability InternetAvailable { get; }

    public ConnectivityLevel BandWidth { get; }
}
