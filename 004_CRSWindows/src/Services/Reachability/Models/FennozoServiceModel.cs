namespace com.fennozo.CRS.Windows.Services.Reachability.Models;

/// <summary>
/// A Fennozo web service and whether it could be reached.
/// </summary>
public class FennozoServiceModel
{
    /// <summary>
    /// Gets or sets the name of the service (e.g. "VRS service").
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the base address of the service.
    /// </summary>
    public string Host { get; set; }

    /// <summary>
    /// Gets or sets whether the service answered the last reachability check.
    /// </summary>
    public bool IsReachable { get; set; }
}
