namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// An emission-relevant model of a Make.
/// </summary>
public sealed record Model
{
    /// <summary>
    /// The name of the model.
    /// </summary>
    public string Name { get; init; }
}
