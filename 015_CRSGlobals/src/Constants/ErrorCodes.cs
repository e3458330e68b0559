namespace com.fennozo.CRSGlobals.Constants;

/// <summary>
/// Error codes the CRS libraries return; 0 is success.
/// </summary>
public static class ErrorCodes
{
    /// <summary>
    /// Success; every other value is a failure, like the writer's 200xx codes.
    /// </summary>
    public const int CModiErr_None = 0;
}
