using com.fennozo.CRSGlobals.Constants.Enums;
using static com.fennozo.CRSGlobals.Constants.Enums.CRSProduct;

namespace com.fennozo.CRS.Windows.Extension;

public static class CRSProductExtensions
{
    public static CRSMode ToCrsMode( this CRSProduct product ) =>
        product switch {
            InspectionIntoService or EVMHelper =>
                CRSMode.CRS_MAIN,
            
            DealerConnect =>
                CRSMode.WEBQAMPV2_TYPE_APPROVAL_LITE,
            
            TEST_APP or TEST_CLI or PreInspection or CheckAuthority =>
                CRSMode.VHICS,
            
            TyreCondition =>
                CRSMode.TYRE_APP,

            DamageReporterMobile =>
                CRSMode.TYRE_APP,
            
            // This shouldn't actually be a problem, but let's be careful
            _ => CRSMode.CRS_MAIN
        };
}
