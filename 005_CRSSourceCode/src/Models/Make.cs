namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// Represents a manufacturer.
/// </summary>
public sealed record Make
{
    /// <summary>
    /// The designation of the manufacturer.
    /// </summary>
    public string Name { get; init; }
}
