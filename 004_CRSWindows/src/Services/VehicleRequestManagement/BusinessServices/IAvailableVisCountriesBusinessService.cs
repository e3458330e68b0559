/*
 * Supplies license plate and VIN country lists for a locale, either loaded eagerly from the file
 * system or fetched asynchronously for a licence code, and can reload the supported countries.
 */
namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices
{
    public interface IAvailableVisCountriesBusinessService
    {
        System.Collections.Generic.IReadOnlyList<com.fennozo.CRS.Windows.Models.LPCountry> EagerLoadLicensePlateCountriesFromFileSystemOrDefault(com.fennozo.CRSGlobals.Constants.Enums.CRSLocale language, System.Collections.Generic.IEnumerable<com.fennozo.CRS.Windows.Models.LPCountry> @default);
        System.Collections.Generic.IReadOnlyList<com.fennozo.CRS.Windows.Models.VinCountry> EagerLoadVinCountriesFromFileSystemOrDefault(com.fennozo.CRSGlobals.Constants.Enums.CRSLocale language, System.Collections.Generic.IEnumerable<com.fennozo.CRS.Windows.Models.VinCountry> @default);
        /// <summary>
        /// Asynchronous counterparts, keyed by licence code as well as locale.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<com.fennozo.CRS.Windows.Models.LPCountry>> GetLicencePlateCountriesAsync(com.fennozo.CRSGlobals.Constants.Enums.CRSLocale language, string licenseCode);
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<com.fennozo.CRS.Windows.Models.VinCountry>> GetVinCountriesAsync(com.fennozo.CRSGlobals.Constants.Enums.CRSLocale language, string licenseCode);
        System.Threading.Tasks.Task ReloadSupportedCountriesSave(string licenseCode, com.fennozo.CRSGlobals.Constants.Enums.CRSLocale locale);
    }
}
