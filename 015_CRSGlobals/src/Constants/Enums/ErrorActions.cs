/*
 * Lists three actions numbered 0 to 2; the default 0 is NO_ACTION.
 */
namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum ErrorActions
{
    NO_ACTION           = 0,
    ACTIVATION_DELETED  = 1,
    SHUTDOWN            = 2,
}
