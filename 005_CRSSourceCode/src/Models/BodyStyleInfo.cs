namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// Information about a specific body style.
/// </summary>
public sealed record BodyStyleInfo
{
    /// <summary>
    /// The name of the body style.
    /// </summary>
    public string Name { get; init; }
}
