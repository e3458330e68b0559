namespace com.fennozo.CRS.Windows.HelperFunctions
{
    /// <summary>
    /// Ordered to mirror UWP's Windows.Networking.Connectivity.NetworkConnectionType
    /// int values are consistent (expandable) with NetworkConnectionType
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// Values start at zero in declaration order. Reordering changes the integers that mirror
        /// NetworkConnectionType.
        /// </summary>
        Cellular,
        WiFi,
        Desktop,
        Wimax,
        Other,
        Bluetooth
    }
}
