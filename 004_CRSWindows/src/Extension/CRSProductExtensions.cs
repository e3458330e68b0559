/*
 * Converts a CRSProduct to the CRSMode it runs in by grouping the product IDs into full, lite,
 * basic and RSA modes.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using static com.fennozo.CRSGlobals.Constants.Enums.CRSProduct;

namespace com.fennozo.CRS.Windows.Extension;

public static class CRSProductExtensions
{
    /// <summary>
    /// Both RSA product IDs map to CRSMODE_RSA. Any product the switch does not match falls back to
    /// CRSMODE_FULL, so no product ID throws.
    /// </summary>
    public static CRSMode ToCrsMode( this CRSProduct product ) =>
        product switch {
            CRS_PRODUCTID_STD_FULL or CRS_PRODUCTID_RDW or CRS_PRODUCTID_VIN =>
                CRSMode.CRSMODE_FULL,
            
            CRS_PRODUCTID_STD_LITE or CRS_PRODUCTID_RDW_LITE or CRS_PRODUCTID_VIN_LITE or CRS_PRODUCTID_RDW_PLUS_LITE =>
                CRSMode.CRSMODE_LITE,
            
            CRS_PRODUCTID_STD_BASIC =>
                CRSMode.CRSMODE_BASIC,
            
            CRS_PRODUCTID_STD_RSA =>
                CRSMode.CRSMODE_RSA,

            CRS_PRODUCTID_RDW_RSA =>
                CRSMode.CRSMODE_RSA,
            
            // This shouldn't actually be a problem, but let's be careful
            _ => CRSMode.CRSMODE_FULL
        };
}
