/*
 * Supplies the lists of countries that support license-plate or VIN lookups. It keeps them in
 * three tiers: an in-memory copy, a single JSON file under the device root path, and a fresh
 * request through the BriviDex client. The async getters call GetVisCountriesAsync, which tries
 * each tier in that order and then projects the result with ToLpCountries or ToVinCountries. A
 * fetch replaces the in-memory copy and overwrites the file, and writes to the file are serialized
 * by a static semaphore. The eager-load methods only read the file synchronously and fall back to
 * caller-supplied defaults.
 */
using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.VehicleRequestManagement.Models;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.BriviDex.Models.VRSReply;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using static com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices.AvailableVisCountriesBusinessService.Errors;

namespace com.fennozo.CRS.Windows.Services.VehicleRequestManagement.BusinessServices;

public sealed class AvailableVisCountriesBusinessService(IBriviDexHelperFunctions briviDexHelper, IFileSystemService fileSystemService, IDeviceHelperFunctions deviceHelperFunctions, 
                                                  IOptions<AppSettings> appSettings, ILogger<AvailableVisCountriesBusinessService> logger) : IAvailableVisCountriesBusinessService
{
    private readonly IBriviDexHelperFunctions _briviDexHelper = briviDexHelper;
    private readonly IFileSystemService _fileSystemService = fileSystemService;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions = deviceHelperFunctions;
    private readonly ILogger<AvailableVisCountriesBusinessService> _logger = logger;

    /// <summary>
    /// Options are read once at construction, so a null settings value fails when the service is
    /// built rather than on first use.
    /// </summary>
    private readonly AppSettings _appSettings = appSettings.Value ?? throw new ArgumentNullException(nameof(appSettings));

    /// <summary>
    /// Holds the most recently fetched or file-loaded data for one language and license code; it is
    /// reused only while both match and it is under a day old.
    /// </summary>
    private VisSupportedCountryOfLanguage? latestLoadedVisSupportedCountries;
    
    /// <summary>
    /// Static, so a single permit is shared by every instance in the process; only the file write
    /// in ReloadSupportedCountries is guarded, not the field assignment before it.
    /// </summary>
    private static readonly SemaphoreSlim semaphoreSlim = new(1, 1);
    
    /// <summary>
    /// Wraps the reload so that no fetch or save failure reaches the caller; failures are logged at
    /// information level and leave the cache as it was, or as far as the reload got.
    /// </summary>
    public async Task ReloadSupportedCountriesSave(string licenseCode, CRSLocale locale)
    {
        try
        {
            await ReloadSupportedCountries(licenseCode, locale);
        }
        catch (Exception ex)
        {
            _logger.LogInformation(ex, "Could not reload supported vis countries.");
        }
    }
    
    /// <summary>
    /// The in-memory cache is replaced before Save runs, so if Save throws, memory already holds
    /// the new data while the file does not, and the exception still propagates.
    /// </summary>
    private async Task<IReadOnlyList<VisSupportedCountry>> ReloadSupportedCountries(string licenseCode, CRSLocale language)
    {
        com.fennozo.BriviDex.BriviDexClient reloadVrsClient = _briviDexHelper.CreateDefaultBriviDexClient();
        VisSupportedCountriesReply availableCountriesReply = await reloadVrsClient.VisSupportedCountries.RequestVisSupportedCountris(licenseCode, language);

        // A reply without items yields an empty list, which is then cached and saved with the
        // current timestamp, so "no countries" counts as fresh for a day.
        List<VisSupportedCountry> supportedVisCountries = (availableCountriesReply.VisSupportedCountryItemReplies ?? Array.Empty<VisSupportedCountryItemReply>())
                                                                                  .Select(ToVisSupportedCountry)
                                                                                  .ToList();

        latestLoadedVisSupportedCountries = new VisSupportedCountryOfLanguage(language, licenseCode, supportedVisCountries,
                                                                              DateTime.Now);

        await semaphoreSlim.WaitAsync();
        try
        {
            Save(latestLoadedVisSupportedCountries);
        }
        finally
        {
            semaphoreSlim.Release();
        }

        return supportedVisCountries;
    }

    public async Task<IReadOnlyList<LPCountry>> GetLicencePlateCountriesAsync(CRSLocale language, string licenseCode)
    {
        return await GetVisCountriesAsync(language, licenseCode, ToLpCountries);
    }
    
    /// <summary>
    /// filterMap turns the cached VisSupportedCountry list into the caller's country type, so a
    /// single lookup path serves both plate and VIN lists.
    /// </summary>
    private async Task<IReadOnlyList<T>> GetVisCountriesAsync<T>(CRSLocale language, string licenseCode,
                                                                 Func<IReadOnlyList<VisSupportedCountry>,
                                                                     IReadOnlyList<T>> filterMap)
    {
        // Freshness is a strict comparison against one day of local time. For example, data
        // fetched yesterday at 09:00 is reused at 08:59 today, but at 09:00 it is refetched.
        if (latestLoadedVisSupportedCountries is not null &&
            latestLoadedVisSupportedCountries.Language == language &&
            latestLoadedVisSupportedCountries.CrsLicenseCode == licenseCode &&
            DateTime.Now - latestLoadedVisSupportedCountries.FetchedDataTimestamp < TimeSpan.FromDays(1))
        {
            return filterMap(latestLoadedVisSupportedCountries.VisSupportedCountries);
        }

        // This call runs synchronously and sits outside the try block. When the file is missing,
        // it writes a placeholder and returns null. Its CRSException for a blank root path reaches
        // the caller.
        VisSupportedCountryOfLanguage? loadedVisCountriesFromFileSystem = LoadVisCountriesFromFileSystemAsync(language, licenseCode);
        if (loadedVisCountriesFromFileSystem is not null &&
            DateTime.Now - loadedVisCountriesFromFileSystem.FetchedDataTimestamp < TimeSpan.FromDays(1))
        {
            // File data that passes the age check is promoted to memory, so later calls skip the
            // disk read.
            latestLoadedVisSupportedCountries = loadedVisCountriesFromFileSystem;
            return filterMap(loadedVisCountriesFromFileSystem.VisSupportedCountries);
        }

        try
        {
            // With a blank license code, no request is made and the method ends with an empty
            // list, even if stale file data was loaded.
            if (!string.IsNullOrWhiteSpace(licenseCode))
            {
                IReadOnlyList<VisSupportedCountry> reloadedCountries = await ReloadSupportedCountries(licenseCode, language);

                return filterMap(reloadedCountries);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not load visCountries properly");
            // Falls back to file data that failed the age check. A placeholder file yields an
            // empty list through filterMap.
            if (loadedVisCountriesFromFileSystem?.VisSupportedCountries is not null)
            {
                return filterMap(loadedVisCountriesFromFileSystem.VisSupportedCountries);
            }
        }
        
        return Array.Empty<T>();
    }
    
    public async Task<IReadOnlyList<VinCountry>> GetVinCountriesAsync(CRSLocale language, string licenseCode)
    {
        return await GetVisCountriesAsync(language, licenseCode, ToVinCountries);
    }

    /// <summary>
    /// Unlike the async path, this ignores the license code and the age, rejecting only file
    /// content for another language or the MinValue-stamped placeholder.
    /// </summary>
    public IReadOnlyList<LPCountry> EagerLoadLicensePlateCountriesFromFileSystemOrDefault(CRSLocale language, IEnumerable<LPCountry> @default)
    {
        string filePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.VisAvailableCountriesJsonFile);
        if (_fileSystemService.FileExists(filePath))
        {
            VisSupportedCountryOfLanguage? visSupportedCountryOfLanguage =
                _fileSystemService.DeserializeFromFile<VisSupportedCountryOfLanguage>(filePath);

            if (visSupportedCountryOfLanguage is not null &&
                visSupportedCountryOfLanguage.Language == language &&
                visSupportedCountryOfLanguage?.VisSupportedCountries is not null &&
                visSupportedCountryOfLanguage.FetchedDataTimestamp != DateTime.MinValue)
            {
                return ToLpCountries(visSupportedCountryOfLanguage.VisSupportedCountries);
            }
        }

        // The collection expression copies the defaults into a new list, so the caller never gets
        // the original enumerable or re-runs its enumeration.
        IReadOnlyList<LPCountry> enumeration = 
        [
            ..@default
        ];
        return enumeration;
    }
    
    /// <summary>
    /// Mirrors the license-plate eager load but projects through ToVinCountries, with the same
    /// checks and default copy.
    /// </summary>
    public IReadOnlyList<VinCountry> EagerLoadVinCountriesFromFileSystemOrDefault(CRSLocale language, IEnumerable<VinCountry> @default)
    {
        string filePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.VisAvailableCountriesJsonFile);
        if (_fileSystemService.FileExists(filePath))
        {
            VisSupportedCountryOfLanguage? visSupportedCountryOfLanguage =
                _fileSystemService.DeserializeFromFile<VisSupportedCountryOfLanguage>(filePath);

            if (visSupportedCountryOfLanguage is not null &&
                visSupportedCountryOfLanguage.Language == language &&
                visSupportedCountryOfLanguage?.VisSupportedCountries is not null &&
                visSupportedCountryOfLanguage.FetchedDataTimestamp != DateTime.MinValue)
            {
                return ToVinCountries(visSupportedCountryOfLanguage.VisSupportedCountries);
            }
        }

        IReadOnlyList<VinCountry> enumeration = 
        [
            ..@default
        ];
        return enumeration;
    }

    /// <summary>
    /// Country id and actions are cast to the enum types without range checks, so values the enums
    /// do not define pass through unchanged.
    /// </summary>
    private static VisSupportedCountry ToVisSupportedCountry(VisSupportedCountryItemReply supportedCountryReply) =>
        new(supportedCountryReply.CountryName,
            (CRSCountry)supportedCountryReply.CountryId,
            supportedCountryReply.VisActions
                                 .Cast<VisAction>()
                                 .ToList(),
            supportedCountryReply.ValidPlateRegexPattern,
            supportedCountryReply.CountryPlateCode);

    /// <summary>
    /// Matches on language and license code only and leaves the age check to the caller. An
    /// existing file with other content returns null and is left untouched.
    /// </summary>
    private VisSupportedCountryOfLanguage? LoadVisCountriesFromFileSystemAsync(CRSLocale language, string licenseCode)
    {
        string pathOfJsonFile = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.VisAvailableCountriesJsonFile);
        if (_fileSystemService.FileExists(pathOfJsonFile))
        {
            VisSupportedCountryOfLanguage? visSupportedCountryOfLanguage =
                _fileSystemService.DeserializeFromFile<VisSupportedCountryOfLanguage>(pathOfJsonFile);

            if (visSupportedCountryOfLanguage is not null &&
                visSupportedCountryOfLanguage.Language == language &&
                visSupportedCountryOfLanguage?.CrsLicenseCode == licenseCode)
            {
                return visSupportedCountryOfLanguage;
            }
        }
        else
        {
            CreateVisAvailableCountriesJsonFile(pathOfJsonFile, language, licenseCode);
        }

        return null;
    }
    
    /// <summary>
    /// Keeps only countries whose actions include LicensePlate, in the reply's order;
    /// ToVinCountries below does the same for Vin.
    /// </summary>
    private static IReadOnlyList<LPCountry> ToLpCountries(IReadOnlyList<VisSupportedCountry> availableCountries) =>
        [
            ..availableCountries.Where(static visSupportedCountry
                                           => visSupportedCountry.VisActions
                                                                 .Contains(VisAction.LicensePlate))
                                .Select(ToLpCountry)
        ];
    
    private static IReadOnlyList<VinCountry> ToVinCountries(IReadOnlyList<VisSupportedCountry> availableCountries) =>
        [
            ..availableCountries.Where(static visSupportedCountry
                                           => visSupportedCountry.VisActions
                                                                 .Contains(VisAction.Vin))
                                .Select(ToVinCountry)
        ];

    /// <summary>
    /// Adds the per-country length bounds and colors to the reply data. An empty regex pattern is
    /// stored as null, so a blank and a missing pattern look the same downstream.
    /// </summary>
    private static LPCountry ToLpCountry(VisSupportedCountry visSupportedCountry)
    {
        (short minimalLength, short maximalLength) = GetLicensPlateLengthBoundaries(visSupportedCountry.CountryId);
        return new(visSupportedCountry.CountryId,
                   visSupportedCountry.CountryPlateCode,
                   visSupportedCountry.CountryName,
                   GetLicensePlateColorFor(visSupportedCountry.CountryId),
                   GetLicensePlateFontColorFor(visSupportedCountry.CountryId),
                   minimalLength,
                   maximalLength)
        {
            LicensePlateFormatValidationRegex = string.IsNullOrEmpty(visSupportedCountry.ValidPlateRegexPattern)
                                                    ? null
                                                    : visSupportedCountry.ValidPlateRegexPattern
        };
    }

    private static VinCountry ToVinCountry(VisSupportedCountry visSupportedCountry) =>
        new(visSupportedCountry.CountryId,
            visSupportedCountry.CountryName);

    /// <summary>
    /// Gives inclusive-looking min and max plate lengths per country, for example Netherlands 6 to
    /// 8. Any unlisted country gets the full short range, which places no practical limit.
    /// </summary>
    private static LicensePlateLengthBoundaries GetLicensPlateLengthBoundaries(in CRSCountry country) =>
        country switch
        {
            CRSCountry.Germany        => new LicensePlateLengthBoundaries(2, 8),
            CRSCountry.Slovenia       => new LicensePlateLengthBoundaries(1, 6),
            CRSCountry.Italy          => new LicensePlateLengthBoundaries(3, 11),
            CRSCountry.Netherlands        => new LicensePlateLengthBoundaries(6, 8),
            CRSCountry.Spain => new LicensePlateLengthBoundaries(2, 7),
            CRSCountry.Poland         => new LicensePlateLengthBoundaries(2, 7),
            CRSCountry.Austria        => new LicensePlateLengthBoundaries(2, 8),
            _                         => new LicensePlateLengthBoundaries(short.MinValue, short.MaxValue),
        };
    
    /// <summary>
    /// Only the Netherlands gets a custom RGB plate background; every other country uses white.
    /// </summary>
    private static SolidColorBrush GetLicensePlateColorFor(in CRSCountry country) =>
        country == CRSCountry.Netherlands
            ? new SolidColorBrush(Color.FromRgb(241, 182, 0))
            : Brushes.White;
    
    /// <summary>
    /// Only Germany is drawn with a red font; all others use black.
    /// </summary>
    private static SolidColorBrush GetLicensePlateFontColorFor(in CRSCountry country) =>
        country == CRSCountry.Germany
            ? Brushes.Red
            : Brushes.Black;
    
    /// <summary>
    /// Throws a CRSException with its own Errors code when the root path is blank, before any path
    /// work is done.
    /// </summary>
    private void CreateVisAvailableCountriesJsonFile(string filePath, CRSLocale language, string licenseCode)
    {
        if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
        {
            string ERROR_MESSAGE = ExceptionStrings.NULL_REFERENCE_DEFAULT;

            string message = string.Format(ERROR_MESSAGE, nameof(DeviceHelperFunctions.RootPath));
            throw CRSException.Create((int)CREATEVISAVAILABLECOUNTRIESJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION,
                                      new NullReferenceException(message));
        }

        // The directory is rebuilt as RootPath plus only the last folder name of the file's
        // parent. That matches filePath when the configured file sits one folder below RootPath.
        string parentFolderName = _fileSystemService.GetFileInfo(filePath).Directory!.Name;
        _fileSystemService.CreateDirectory(_fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, parentFolderName));
        
        if (!_fileSystemService.FileExists(filePath))
        {
            // The placeholder has an empty list and a DateTime.MinValue timestamp, so the one-day
            // check treats it as stale and the eager loads reject it.
            _fileSystemService.SerializeToFile(filePath, new VisSupportedCountryOfLanguage(language, licenseCode, new List<VisSupportedCountry>(), DateTime.MinValue));
        }
    }

    /// <summary>
    /// Every call overwrites the same file, so the disk holds only the last saved language and
    /// license code; a lookup for another pair misses and refetches.
    /// </summary>
    private void Save(VisSupportedCountryOfLanguage visSupportedCountryOfLanguage)
    {
        ArgumentNullException.ThrowIfNull(visSupportedCountryOfLanguage);

        // Each missing setting maps to a distinct Errors code wrapped in a CRSException, so
        // callers can tell which precondition failed.
        if (string.IsNullOrWhiteSpace(_appSettings.VisAvailableCountriesJsonFile))
        {
            string ERROR_MESSAGE = ExceptionStrings.NULL_REFERENCE_DEFAULT;

            string message = string.Format(ERROR_MESSAGE, nameof(AppSettings.VisAvailableCountriesJsonFile));
            throw CRSException.Create((int)SAVE_VISAVAILABLECOUNTRIESJSONFILE_NULL_REFERENCE_EXCEPTION,
                                      new NullReferenceException(message));
        }

        if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
        {
            string ERROR_MESSAGE = ExceptionStrings.NULL_REFERENCE_DEFAULT;

            string message = string.Format(ERROR_MESSAGE, nameof(DeviceHelperFunctions.RootPath));
            throw CRSException.Create((int)SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION,
                                      new NullReferenceException(message));
        }
        
        var pathOfJsonFile = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.VisAvailableCountriesJsonFile);
        _fileSystemService.SerializeToFile(pathOfJsonFile, visSupportedCountryOfLanguage);
    }
    
    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order and are cast to int as
    /// CRSException codes, so reordering them changes the reported codes.
    /// </summary>
    public enum Errors 
    {
        CREATEVISAVAILABLECOUNTRIESJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION,
        SAVE_VISAVAILABLECOUNTRIESJSONFILE_NULL_REFERENCE_EXCEPTION,
        SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION,
    }
    
    /// <summary>
    /// ToLpCountry deconstructs this into its minimal and maximal plate length.
    /// </summary>
    private readonly record struct LicensePlateLengthBoundaries(short MinimalLength, short MaximalLength);
}
