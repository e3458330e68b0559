/*
 * Operation results pairing an error code and ErrorActions with a value: a bool in BoolResult, a
 * string in StringResult.
 */
namespace com.fennozo.CRSSubscription;
using com.fennozo.CRSGlobals.Constants.Enums;

public abstract class Result
{
    public int Error { get; set; }
    public ErrorActions ErrorAction { get; set; }
}

public class BoolResult : Result
{
    public bool Result { get; set; }
}

public class StringResult : Result
{
    public string Result { get; set; } = String.Empty;
}
