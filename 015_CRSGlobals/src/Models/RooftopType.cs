using CRS.Fennozo.Resources.Windows;
using System.Diagnostics.CodeAnalysis;

namespace com.fennozo.CRSGlobals.Models;

/// <summary>
/// Represents a rooftop type definition.
/// </summary>
public sealed record RooftopType
{
    /// <summary>
    /// The name of the rooftop type.
    /// Required field that must be set when instantiating the class.
    /// </summary>
    public required string RooftopName { get; set; }

    /// <summary>
    /// Returns a string representation of the RooftopType instance.
    /// </summary>
    /// <returns>
    /// The value of <see cref="RooftopName"/> if it is not null or empty; otherwise, the value of <see cref="Resource.EMPTY_ROOF_INFO_TYPE"/>.
    /// </returns>
    public override string ToString()
    {
        // Null or empty names fall back to the resource placeholder; a whitespace-only name is
        // returned unchanged.
        if (string.IsNullOrEmpty(RooftopName))
        {
            return Resource.EMPTY_ROOF_INFO_TYPE;
        }
        return RooftopName;
    }

    /// <summary>
    /// Initializes a new, empty instance of the RooftopType class.
    /// </summary>
    public RooftopType()
    {
    }

    /// <summary>
    /// Initializes a new instance of the RooftopType class with the specified rooftop name.
    /// </summary>
    /// <param name="rooftopName">The name of the rooftop to initialize with. Can be null.</param>
    [SetsRequiredMembers]
    public RooftopType(string rooftopName) : this()
    {
        // Null is accepted here despite the non-nullable type; ToString then shows the
        // placeholder.
        RooftopName = rooftopName;
    }

}
