/*
 * Record holding one required name. The one-argument constructor sets it and is marked as doing
 * so, so no object initializer is needed.
 */
using System.Diagnostics.CodeAnalysis;

#nullable enable
namespace com.fennozo.CRSGlobals.Models;

public sealed record BodyStyleInfo()
{
    [SetsRequiredMembers]
    public BodyStyleInfo(string bodyStyleInfoName) : this()
    {
        BodyStyleInfoName = bodyStyleInfoName;
    }

    public required string BodyStyleInfoName { get; set; }

    public override string ToString()
    {
        return BodyStyleInfoName;
    }
}
