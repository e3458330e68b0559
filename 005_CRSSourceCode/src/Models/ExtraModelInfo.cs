namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// Information about a model.
/// </summary>
public sealed record ExtraModelInfo
{
    /// <summary>
    /// The name of the model.
    /// </summary>
    public string Name { get; init; }
}
