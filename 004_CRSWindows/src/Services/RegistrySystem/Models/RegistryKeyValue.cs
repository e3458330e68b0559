namespace com.fennozo.CRS.Windows.Services.RegistrySystem.Models;

/// <summary>
/// Small container class used to contain registry key value information.
/// </summary>
public class RegistryKeyValue
{
    /// <summary>
    /// Gets or sets the name of the registry subkey.
    /// </summary>
    public string SubKeyName { get; set; }

    /// <summary>
    /// Gets or sets the name of the registry key.
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// Gets or sets the value attached to the registry key.
    /// </summary>
    public object Value { get; set; }
}
