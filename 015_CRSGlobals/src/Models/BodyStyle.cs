/*
 * Record holding a body style name, which ToString returns.
 */
namespace com.fennozo.CRSGlobals.Models;

public sealed record BodyStyle(string BodyStyleName)
{
    public override string ToString()
    {
        return this.BodyStyleName;
    }
}
