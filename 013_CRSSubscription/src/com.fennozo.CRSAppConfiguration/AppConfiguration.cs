namespace com.fennozo.CRSAppConfiguration;

/// <summary>
/// Holds the base addresses of the services the application calls, set from the preferences at start-up.
/// </summary>
public class AppConfiguration
{
    /// <summary>
    /// Gets the single instance of the application configuration.
    /// </summary>
    public static AppConfiguration Instance { get; } = new AppConfiguration();

    /// <summary>
    /// Private, so Instance, created once before the class is first used, is the only object. The
    /// addresses stay null until set.
    /// </summary>
    private AppConfiguration()
    {
    }

    public string ApiBaseAddress { get; set; }
    public string OcrServiceBaseAddress { get; set; }
    public string ConfigServiceBaseAddress { get; set; }
    public string SubscriptionServiceBaseAddress { get; set; }
    public string VrsServiceBaseAddress { get; set; }
    public string VrsServiceBaseAddressBE { get; set; }
    public string UpdateServiceBaseAddress { get; set; }
    public string UpdateServiceAPIBaseAddress { get; set; }
    public string DocServiceBaseAddress { get; set; }
    public string HandoverProtocolServiceBaseAddress { get; set; }
    public string CrsBearerTokenBaseAddress { get; set; }
    public string VehicleAccessServiceBaseAddress { get; set; }
    public string GraphicServiceBaseAddress { get; set; }
}
