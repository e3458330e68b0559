namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum CRSBuildType
{
    Standard            = 0,
    CRSBuildSDKGaltevan = 1,
}
