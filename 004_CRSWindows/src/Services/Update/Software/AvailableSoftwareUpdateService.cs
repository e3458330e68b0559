/*
 * Asks a remote update service whether a newer Windows software release exists for this device and
 * turns the answer into a CheckSoftwareUpdateResult. GetAvailableSoftwareUpdate first loads the
 * preferences for the service base address. It then reads the device properties for the OS and
 * software versions, sends a filter with those versions, and maps the reply. A missing preference
 * set or a null reply raises a CRSException carrying one of the Errors codes.
 */
namespace com.fennozo.CRS.Windows.Services.Update.Software;

using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.Update.Software.Models;
using global::CRS.Fennozo.Resources.Windows;
using BriviDex;
using com.fennozo.MineLix;
using com.fennozo.MineLix.Http;
using com.fennozo.UpdateBusinessEntities;
using Microsoft.Extensions.Logging;

public class AvailableSoftwareUpdateService : IAvailableSoftwareUpdateService
{

    /// <summary>
    /// Codes passed to CRSException.Create, so a failure shows which null check stopped the method.
    /// </summary>
    private enum Errors
    {
        PREFERENCE_IS_NULL = 51601,
        AVAILABLE_SOFTWARE_UPDATE_MODEL_IS_NULL = 51602
    }

    /// <summary>
    /// Build type sent in every filter, shared by all instances.
    /// </summary>
    private static readonly string buildTypeName = "OEM";
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IDeviceInfo _deviceInfoService;
    private readonly ICRSPreferenceService _crsPreferenceService;
    private readonly IFileSystemService _fileSystemService;
    private readonly ILogger<IAvailableSoftwareUpdateService> _logger;

    /// <summary>
    /// Constructor
    /// </summary>
    public AvailableSoftwareUpdateService(IHttpClientFactory httpClientFactory,
        IDeviceInfo deviceInfoService,
        ICRSPreferenceService crsPreferenceService,
        ILogger<IAvailableSoftwareUpdateService> logger,
        IFileSystemService fileSystemService)
    {
        _httpClientFactory = httpClientFactory;
        _deviceInfoService = deviceInfoService;
        _crsPreferenceService = crsPreferenceService;
        _logger = logger;
        _fileSystemService = fileSystemService;
    }

    /// <summary>
    /// Gets the available software update.
    /// </summary>
    public async Task<CheckSoftwareUpdateResult> GetAvailableSoftwareUpdate(CancellationTokenSource cancellationTokenSource)
    {
        // Get data for the unauthorized access to the webservice
        var preference = _crsPreferenceService.Load();
        // The base address of the update service comes from the preferences, so without them no
        // client can be built and the method stops with code 51601 before it queries the device or
        // the network.
        if (preference == null)
            throw CRSException.Create((int)Errors.PREFERENCE_IS_NULL,
                new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT,
                        nameof(CRSPreferences))));

        DeviceProperties deviceProperties = _deviceInfoService.GetDeviceInfo();

        // Create the BasicUserAuthentication object to connect to the Update Service API
        var client = new UpdateServiceClient(_httpClientFactory, preference.UpdateServiceAPIAddress + "/UpdateService/api/", "v1", new BasicUserAuthentication("configapi", "PASSWORD_PLACEHOLDER"));
        // The OS is always "win" and the build type is always the shared constant, while both
        // version numbers come from the device, so two devices on different releases get different
        // answers.
        com.fennozo.UpdateBusinessEntities.SoftwareUpdateFilter filter = new com.fennozo.UpdateBusinessEntities.SoftwareUpdateFilter(oS: "win", oSVersionNumber: deviceProperties.SystemVersion, buildType: buildTypeName, softwareVersion: deviceProperties.SoftwareVersion);
        _logger.LogInformation("{functionName}:: Created SoftwareUpdateFilter with parameters: {parameters}", nameof(GetAvailableSoftwareUpdate), filter.ToString());
        // The ?? throw turns a null reply into CRSException 51602, so the mapping below can read
        // result without further checks.
        var result = await client.CrsUpdate.GetAvailableSoftwareUpdateAsync(filter, cancellationTokenSource.Token) ?? throw CRSException.Create((int)Errors.AVAILABLE_SOFTWARE_UPDATE_MODEL_IS_NULL,
                    new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT,
                        nameof(AvailableSoftwareUpdateViewModel))));
        // When no update is available SoftwareUpdateFile stays null. Otherwise the file name is
        // taken from result.source, and Url is result.source parsed as a relative URI; an absolute
        // address makes the Uri constructor throw UriFormatException.
        return
            new CheckSoftwareUpdateResult()
            {
                SoftwareUpdateAvailable = result.SoftwareUpdateAvailable,
                SoftwareUpdateFile = !result.SoftwareUpdateAvailable ? null :
                    new com.fennozo.DrasaZo.Models.SoftwareUpdateFile()
                    {
                        FileName = _fileSystemService.GetFileName(result.source),
                        Name = Resource.CRS_CAMELCASE,
                        Url = new Uri(result.source, UriKind.Relative).OriginalString,
                        SoftwareVersion = result.version
                    }
            };
    }
}
