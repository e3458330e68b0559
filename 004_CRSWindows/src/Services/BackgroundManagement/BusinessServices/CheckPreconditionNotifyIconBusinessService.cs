namespace com.fennozo.CRS.Windows.Services.BackgroundManagement.BusinessServices;

using com.fennozo.CRS.Windows.Models;
using Microsoft.Extensions.Logging;

/// <summary>
/// Business service for checking the preconditions of notify icon in the sytem tray.
/// </summary>
public class CheckPreconditionNotifyIconBusinessService : BusinessService, ICheckPreconditionNotifyIconBusinessService
{

    private readonly ICRSPreferenceService _preferenceService;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="logger">Logger instance</param>
    /// <param name="preferenceService">Preference service.</param>
    public CheckPreconditionNotifyIconBusinessService(ILogger<CheckPreconditionNotifyIconBusinessService> logger, ICRSPreferenceService preferenceService) : base(logger)
    {
        _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
    }

    /// <summary>
    /// Execute.
    /// </summary>
    /// <returns>True if the notify condition is met.</returns>
    public bool Execute()
    {
        ALogger.LogTrace($"Executing {nameof(CheckPreconditionNotifyIconBusinessService)}::{nameof(Execute)}");

        ALogger.LogInformation("Check the data-update mode in the preferences");
        // Load() may return null; the null-conditional makes that case compare unequal to
        // Scheduled, so missing preferences give false instead of an exception. Only Scheduled
        // mode gets a tray icon; Manually and Startup both return false.
        if (_preferenceService.Load()?.DataUpdateMode == DataUpdateMode.Scheduled)
        {
            ALogger.LogInformation($"Data-update mode is set to {DataUpdateMode.Scheduled}, apply notify icon");
            return true;
        }

        ALogger.LogInformation($"Data-update mode is not set to {DataUpdateMode.Scheduled}, do not apply notify icon");
        return false;
    }
}
