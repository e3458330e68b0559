namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// Represents an individual Make/Model - BodyStyle combination.
/// </summary>
public sealed record ModelInfo
{
    /// <summary>
    /// The name of the Model.
    /// </summary>
    public string Name { get; init; }
}
