/*
 * Gives each product an explicit number; the numbers jump (4, then 16, then 21), so they are
 * codes, not positions or counts.
 */
namespace com.fennozo.CRSGlobals.Constants.Enums;

public enum CRSProduct
{
    /// <summary>
    /// As the only member at 0, this is what an unset CRSProduct reads as.
    /// </summary>
    CRS_PRODUCTID_UKNOWN      = 0,
    CRS_PRODUCTID_STD_FULL    = 2,
    CRS_PRODUCTID_RDW         = 4,
    CRS_PRODUCTID_VIN         = 16,

    CRS_PRODUCTID_STD_LITE    = 21,
    CRS_PRODUCTID_RDW_LITE    = 22,
    CRS_PRODUCTID_VIN_LITE    = 23,

    CRS_PRODUCTID_STD_BASIC   = 30,
    CRS_PRODUCTID_STD_RSA     = 31,
    CRS_PRODUCTID_RDW_RSA     = 32,
    CRS_PRODUCTID_RDW_PLUS    = 33,
    CRS_PRODUCTID_RDW_PLUS_LITE = 34,
    CRS_PRODUCTID_CRSVIEWER   = 35,
    CRSLimsReportAnalyzer     = 36,
}
