/*
 * Reports the current locale, country and database region as CRSGlobals enum values.
 */
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Services
{
    public interface ICRSCulturePreferenceService
    {
        CRSLocale GetCRSLocale();
        CRSCountry GetCRSCountry();
        DBRegion GetDBRegion();
    }
}
