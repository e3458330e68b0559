namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// A body style for a Make/Model. The same body style can be used by multiple Make/Model combinations.
/// </summary>
public sealed record BodyStyle
{
    /// <summary>
    /// The name of the body style.
    /// </summary>
    public string Name { get; init; }
}
