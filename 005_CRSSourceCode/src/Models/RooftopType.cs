namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// A rooftop type for a Make/Model. The same rooftop type can be used by multiple Make/Model combinations.
/// </summary>
public sealed record RooftopType
{
    /// <summary>
    /// The name of the roof top.
    /// </summary>
    public string Name { get; init; }
}
