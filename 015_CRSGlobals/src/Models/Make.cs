/*
 * Record holding a make name, which ToString returns.
 */
namespace com.fennozo.CRSGlobals.Models;

public record Make(string MakeName)
{
    public override string ToString()
    {
        return this.MakeName;
    }
}
