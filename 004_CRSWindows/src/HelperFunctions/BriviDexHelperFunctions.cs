/*
 * Holds the VRS server address, credentials and gateway flag that BriviDex clients are built with,
 * and chooses them per country from the loaded preferences. The constructor loads preferences once
 * and calls Initialise, where one of three setters overwrites all four connection fields.
 * Initialise may be called again later to switch country. CreateBriviDexClient builds from those
 * fields, while CreateDefaultBriviDexClient recomputes the default settings from preferences on
 * each call and ignores the chosen country.
 */
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRSGlobals.Constants.Enums;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Buffers.Text;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.Serialization.Json;
using System.Web;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public class BriviDexHelperFunctions : GlobalHelperFunctions, IBriviDexHelperFunctions
    {
        /// <summary>
        /// Bundles one server, user name and password; the callers deconstruct it positionally into
        /// a tuple.
        /// </summary>
        private record struct DefaultVrsServerSettings(string Server, string UserName, string Password);

        readonly com.fennozo.CRS.Windows.Models.Preferences.CRSPreferences _preferences;
        readonly ILogger<BriviDexHelperFunctions> _logger;
        readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Connection state written only by the country setters and read by CreateBriviDexClient.
        /// The gateway flag is true only when default settings are in force and the preferences ask
        /// for the gateway.
        /// </summary>
        bool _viaCrsGateway = false;
        string _vrsServer = string.Empty;
        string _vrsUserName = string.Empty;
        string _vrsPassword = string.Empty;
        public BriviDexHelperFunctions(
            ICRSPreferenceService preferenceService,
            IHttpClientFactory httpClientFactory,
            ILogger<BriviDexHelperFunctions> logger) : base(logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            ICRSPreferenceService preferencesService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _preferences = preferencesService.Load();

            // The last country used for licence plate selection wins; only when it is null does
            // the configured CRS country decide.
            CRSCountry? lastUsedLpsCountry = _preferences.LastUsedLicencePlateSelectionCountry;
            CRSCountry initialization = lastUsedLpsCountry ?? _preferences.CRS_Country;
            Initialise(initialization);

        }


        /// <summary>
        /// Belgium and Germany get dedicated servers; every other country falls back to the default
        /// settings.
        /// </summary>
        public void Initialise(CRSCountry country)
        {
            switch (country)
            {
                case CRSCountry.Belgium:
                    SetBelgiumSettings();
                    break;
                case CRSCountry.Germany:
                    SetGermanSettings();
                    break;
                default:
                    SetDefaultSettings();
                    break;
            }
        }

        private void SetDefaultSettings()
        {
            (string server, string username, string password) = GetDefaultSettings();
            _vrsServer = server;
            _vrsUserName = username;
            _vrsPassword = password;
            _viaCrsGateway = _preferences.UseCrsGateway;
        }

        /// <summary>
        /// With the gateway enabled, the gateway address (empty when null) and the gateway
        /// credentials are used. Otherwise the VRS service base address is used with a fixed client
        /// user name and password.
        /// </summary>
        DefaultVrsServerSettings GetDefaultSettings()
        {
            if (_preferences.UseCrsGateway)
            {
                return new DefaultVrsServerSettings(_preferences.CrsGatewayBaseAddress ?? "",
                    _preferences.CrsGatewayUsername,
                    _preferences.CrsGatewayPassword);
            }

            return new DefaultVrsServerSettings($"{_preferences.VrsServiceBaseAddress}",
                "vrsclient",
                "VRS_PASSWORD_PLACEHOLDER");
        }

        void SetGermanSettings()
        {

            // Address and port are joined with a colon, so a base address "host" and port 8443
            // give "host:8443". The gateway is always off for national servers.
            _vrsServer = $"{_preferences.VrsServiceBaseAddressGermany}:{_preferences.VrsServicePortGermany}";
            _vrsUserName = _preferences.VrsServiceUsernameGermany;
            _vrsPassword = _preferences.VrsServicePasswordGermany;
            _viaCrsGateway = false;
        }

        void SetBelgiumSettings()
        {
            _vrsServer = $"{_preferences.VrsServiceBaseAddressBelgium}:{_preferences.VrsServicePortBelgium}";
            _vrsUserName = _preferences.VrsServiceUsernameBelgium;
            _vrsPassword = _preferences.VrsServicePasswordBelgium;
            _viaCrsGateway = false;

            // Missing or blank Belgian custom fields only raise a warning box. The server and
            // credentials set above stay in place and no exception is thrown. The box blocks until
            // dismissed, including when Belgium is the initial country and this runs from the
            // constructor.
            var customSettings = _preferences.CustomSettingsBelgium;
            if (customSettings == null || string.IsNullOrWhiteSpace(customSettings.UserId)
                       || string.IsNullOrWhiteSpace(customSettings.UserNationalId)
                       || string.IsNullOrWhiteSpace(customSettings.TargetOrganisationCompanyId)
                       || string.IsNullOrWhiteSpace(customSettings.TargetOrganisationId)
                       || string.IsNullOrWhiteSpace(customSettings.OrganisationId))
            {
                System.Windows.MessageBox.Show(global::CRS.Fennozo.Resources.Windows.Resource.SETTINGS_CUSTOM_BELGIUM_MISSING,
                    global::CRS.Fennozo.Resources.Windows.Resource.SETTINGS_CUSTOMSETTINGS_LABEL,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Creates a BriviDexClient based on the current Settings and Country
        /// </summary>
        public com.fennozo.BriviDex.BriviDexClient CreateBriviDexClient()
        {
            // Only an InvalidOperationException from the builder is logged, then rethrown
            // unchanged; other exceptions pass through unlogged.
            try
            {
                var builder = new com.fennozo.BriviDex.BriviDexClientBuilder()
                .ConnectViaCRSGateway(_viaCrsGateway)
                .SetHttpClientFactory(_httpClientFactory);


                builder.SetVRSServer(_vrsServer, _vrsUserName, _vrsPassword);
                return builder.Build();
            }
            catch (InvalidOperationException ioe)
            {
                _logger.LogError(ioe.Message);
                throw;
            }
        }
        /// <summary>
        /// Creates a BriviDexClient based on the Deafult Settings and Country
        /// </summary>
        public com.fennozo.BriviDex.BriviDexClient CreateDefaultBriviDexClient()
        {

            (string server, string username, string password) = GetDefaultSettings();

            // Unlike CreateBriviDexClient, this takes the gateway flag straight from preferences,
            // so the client stays on default settings even after Initialise picked Belgium or
            // Germany.
            try
            {
                var builder = new com.fennozo.BriviDex.BriviDexClientBuilder()
                 .ConnectViaCRSGateway(_preferences.UseCrsGateway)
                 .SetHttpClientFactory(_httpClientFactory);
                builder.SetVRSServer(server, username, password);
                return builder.Build();
            }
            catch (InvalidOperationException ioe)
            {
                _logger.LogError(ioe.Message);
                throw;
            }
        }
    }
}
