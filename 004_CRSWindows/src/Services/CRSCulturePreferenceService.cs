/*
 * Maps the machine's regional and language settings to the application's country, locale and
 * database-region enums. The settings are fetched once in the constructor through
 * ISystemSettingsInfoBusinessService and kept, so an existing instance does not see later changes
 * to system settings. GetDBRegion is built on GetCRSCountry, while GetCRSLocale reads the language
 * part alone.
 */
namespace com.fennozo.CRS.Windows.Services
{
    #region using Directives

    using System;
    using Microsoft.Extensions.Logging;
    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices;
    using Enums = com.fennozo.CRSGlobals.Constants.Enums;
    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    #endregion

    public class CRSCulturePreferenceService : ICRSCulturePreferenceService
    {
        #region Data

        private readonly ILogger _logger;
        private readonly ISystemSettingsInfoBusinessService _systemSettingsInfoBusinessService;
        /// <summary>
        /// Filled once during construction, and all three getters read from it. A null RegionInfo
        /// or LanguageInfo would make the matching getter throw a NullReferenceException.
        /// </summary>
        private readonly RegionalSystemSettings _regionalSystemSettings;
        #endregion

        #region Constructors
        public CRSCulturePreferenceService(ILogger<CRSCulturePreferenceService> logger,
            ISystemSettingsInfoBusinessService systemSettingsInfoBusinessService)
        {
            _logger = logger ?? throw new ArgumentNullException("logger");
            _systemSettingsInfoBusinessService = systemSettingsInfoBusinessService ?? throw new ArgumentNullException("systemSettingsInfoBusinessService");
            // Execute runs inside the constructor, so any failure in it surfaces when this service
            // is created rather than on first use.
            _regionalSystemSettings = _systemSettingsInfoBusinessService.Execute();
        }
        #endregion

        #region Public Methods
        public Enums.CRSCountry GetCRSCountry()
        {
            Enums.CRSCountry result;

            // Switches on the numeric region Id. Only nine Ids map to a named country; every other
            // Id, including the ones listed with Unknown, gives Unknown. For example, Id 223
            // yields USA and Id 145 yields Unknown.
            switch (_regionalSystemSettings.RegionInfo.Id)
            {
                case 12:  result = Enums.CRSCountry.Netherlands; break;
                case 21:  result = Enums.CRSCountry.Belgium; break;
                case 39:  result = Enums.CRSCountry.Germany; break;
                case 36:  result = Enums.CRSCountry.Spain; break;
                case 94:  result = Enums.CRSCountry.France; break;
                case 145: result = Enums.CRSCountry.Unknown; break;
                case 183: result = Enums.CRSCountry.Italy; break;
                case 177: result = Enums.CRSCountry.Unknown; break;
                case 221: result = Enums.CRSCountry.UnitedKingdom; break;
                case 223: result = Enums.CRSCountry.USA; break;
                case 242: result = Enums.CRSCountry.Unknown; break;
                case 244: result = Enums.CRSCountry.Switzerland; break;
                case 81:  result = Enums.CRSCountry.Unknown; break;
                default:  result = Enums.CRSCountry.Unknown; break;
            }

            return result;
        }

        public Enums.CRSLocale GetCRSLocale()
        {
            Enums.CRSLocale result;

            // Matches the two-letter language code exactly and case-sensitively. A null or
            // unlisted code, such as "en" or "DE", falls through to LOCALE_ENU, and "fo" shares
            // LOCALE_DAN with "da".
            switch (_regionalSystemSettings.LanguageInfo.TwoLetterISO)
            {
                case "de": result = Enums.CRSLocale.LOCALE_GER; break;
                case "nl": result = Enums.CRSLocale.LOCALE_NLD; break;
                case "fr": result = Enums.CRSLocale.LOCALE_FRA; break;
                case "es": result = Enums.CRSLocale.LOCALE_ESP; break;
                case "pt": result = Enums.CRSLocale.LOCALE_POR; break;
                case "it": result = Enums.CRSLocale.LOCALE_ITA; break;
                case "pl": result = Enums.CRSLocale.LOCALE_POL; break;
                case "cs": result = Enums.CRSLocale.LOCALE_CZE; break;
                case "sv": result = Enums.CRSLocale.LOCALE_SWE; break;
                case "da": result = Enums.CRSLocale.LOCALE_DAN; break;
                case "nn": result = Enums.CRSLocale.LOCALE_NOR; break;
                case "fi": result = Enums.CRSLocale.LOCALE_FIN; break;
                case "hu": result = Enums.CRSLocale.LOCALE_HUN; break;
                case "hr": result = Enums.CRSLocale.LOCALE_HRV; break;
                case "he": result = Enums.CRSLocale.LOCALE_HEB; break;
                case "sl": result = Enums.CRSLocale.LOCALE_SLV; break;
                case "ru": result = Enums.CRSLocale.LOCALE_RUS; break;
                case "ar": result = Enums.CRSLocale.LOCALE_ARA; break;
                case "uk": result = Enums.CRSLocale.LOCALE_UKR; break;
                case "fo": result = Enums.CRSLocale.LOCALE_DAN; break;
                default:   result = Enums.CRSLocale.LOCALE_ENU; break;
            }

            return result;
        }

        public Enums.DBRegion GetDBRegion()
        {
            Enums.CRSCountry cRSCountry = GetCRSCountry();
            Enums.DBRegion dbRegion;

            // Only USA yields DB_REGION_USA; every other country, Unknown included, yields
            // DB_REGION_EU. For example, region Id 223 gives USA and so DB_REGION_USA, while Id 39
            // gives Germany and so DB_REGION_EU.
            switch (cRSCountry)
            {
                case Enums.CRSCountry.Netherlands:
                case Enums.CRSCountry.Italy:
                    dbRegion = Enums.DBRegion.DB_REGION_EU;
                    break;
                case Enums.CRSCountry.Unknown:
                    dbRegion = Enums.DBRegion.DB_REGION_EU;
                    break;
                case Enums.CRSCountry.USA:
                    dbRegion = Enums.DBRegion.DB_REGION_USA;
                    break;
                default:
                    dbRegion = Enums.DBRegion.DB_REGION_EU;
                    break;
            }

            return dbRegion;
        }
        #endregion
    }
}
