/*
 * Record holding one required name. The one-argument constructor sets it and carries
 * SetsRequiredMembers, so callers need no object initializer.
 */
using System.Diagnostics.CodeAnalysis;

#nullable enable
namespace com.fennozo.CRSGlobals.Models;

public sealed record ExtraModelInfo()
{
    [SetsRequiredMembers]
    public ExtraModelInfo(string extraModelInfoName) : this()
    {
        ExtraModelInfoName = extraModelInfoName;
    }

    public required string ExtraModelInfoName { get; set; }

    public override string ToString()
    {
        return ExtraModelInfoName;
    }
}
