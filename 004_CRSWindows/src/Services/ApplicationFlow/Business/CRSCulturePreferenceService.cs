namespace com.fennozo.CRS.Windows.Services
{
    #region using Directives

    using System;
    using Microsoft.Extensions.Logging;
    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.BusinessServices;
    using com.fennozo.CRSGlobals.Constants;
    using com.fennozo.CRS.Windows.Services.SystemSettingsInfo.Models;

    #endregion

    public class CRSCulturePreferenceService : ICRSCulturePreferenceService
    {
        #region Data

        private readonly ILogger _logger;
        private readonly ISystemSettingsInfoBusinessService _systemSettingsInfoBusinessService;
        private readonly RegionalSystemSettings _regionalSystemSettings;
        #endregion

        #region Constructors
        public CRSCulturePreferenceService(ILogger<CRSCulturePreferenceService> logger,
            ISystemSettingsInfoBusinessService systemSettingsInfoBusinessService)
        {
            _logger = logger ?? throw new ArgumentNullException("logger");
            _systemSettingsInfoBusinessService = systemSettingsInfoBusinessService ?? throw new ArgumentNullException("systemSettingsInfoBusinessService");
            _regionalSystemSettings = _systemSettingsInfoBusinessService.Execute();
        }
        #endregion

        #region Public Methods
        public Enums.CRSCountry GetCRSCountry()
        {
            Enums.CRSCountry result;

            switch (_regionalSystemSettings.RegionInfo.Id)
            {
                case 12:  result = Enums.CRSCountry.NETHERLANDS; break;
                case 21:  result = Enums.CRSCountry.BELGIUM; break;
                case 39:  result = Enums.CRSCountry.DEUTSCHLAND; break;
                case 36:  result = Enums.CRSCountry.SPAIN; break;
                case 94:  result = Enums.CRSCountry.FRANCE; break;
                case 145: result = Enums.CRSCountry.MOROCCO; break;
                case 183: result = Enums.CRSCountry.ITALY; break;
                case 177: result = Enums.CRSCountry.ICELAND; break;
                case 221: result = Enums.CRSCountry.UNITED_KINGDOM; break;
                case 223: result = Enums.CRSCountry.UNITED_STATES; break;
                case 242: result = Enums.CRSCountry.LUXEMBOURG; break;
                case 244: result = Enums.CRSCountry.SWITZERLAND; break;
                case 81:  result = Enums.CRSCountry.SERBIA; break;
                default:  result = Enums.CRSCountry.UNKNOWN; break;
            }

            return result;
        }

        public Enums.CRSLocale GetCRSLocale()
        {
            Enums.CRSLocale result;

            switch (_regionalSystemSettings.LanguageInfo.TwoLetterISO)
            {
                case "de": result = Enums.CRSLocale.DE; break;
                case "nl": result = Enums.CRSLocale.NL; break;
                case "fr": result = Enums.CRSLocale.FR; break;
                case "es": result = Enums.CRSLocale.ES; break;
                case "pt": result = Enums.CRSLocale.PT; break;
                case "it": result = Enums.CRSLocale.IT; break;
                case "pl": result = Enums.CRSLocale.PL; break;
                case "cs": result = Enums.CRSLocale.CS; break;
                case "sv": result = Enums.CRSLocale.SV; break;
                case "da": result = Enums.CRSLocale.DA; break;
                case "nn": result = Enums.CRSLocale.NN; break;
                case "fi": result = Enums.CRSLocale.FI; break;
                case "hu": result = Enums.CRSLocale.HU; break;
                case "hr": result = Enums.CRSLocale.HR; break;
                case "he": result = Enums.CRSLocale.HE; break;
                case "sl": result = Enums.CRSLocale.SL; break;
                case "ru": result = Enums.CRSLocale.RU; break;
                case "ar": result = Enums.CRSLocale.AR; break;
                case "uk": result = Enums.CRSLocale.UK; break;
                case "fo": result = Enums.CRSLocale.DA; break;
                default:   result = Enums.CRSLocale.EN; break;
            }

            return result;
        }

        public Enums.DBRegion GetDBRegion()
        {
            Enums.CRSCountry cRSCountry = GetCRSCountry();
            Enums.DBRegion dbRegion;

            switch (cRSCountry)
            {
                case Enums.CRSCountry.NETHERLANDS:
                case Enums.CRSCountry.ITALY:
                    dbRegion = Enums.DBRegion.SPAIN;
                    break;
                case Enums.CRSCountry.LUXEMBOURG:
                    dbRegion = Enums.DBRegion.BELGIUM;
                    break;
                case Enums.CRSCountry.DEUTSCHLAND:
                case Enums.CRSCountry.SWITZERLAND:
                    dbRegion = Enums.DBRegion.US;
                    break;
                default:
                    dbRegion = Enums.DBRegion.ALL;
                    break;
            }

            return dbRegion;
        }
        #endregion
    }
}
