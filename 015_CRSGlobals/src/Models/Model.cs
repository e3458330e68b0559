/*
 * Record holding a model name, which ToString returns.
 */
namespace com.fennozo.CRSGlobals.Models;

public sealed record Model(string ModelName)
{
    public override string ToString()
    {
        return this.ModelName;
    }
}
