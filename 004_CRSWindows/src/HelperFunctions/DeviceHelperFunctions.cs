namespace com.fennozo.CRS.Windows.HelperFunctions
{
    using System;
    using com.fennozo.CRS.Windows.Services.FileSystem;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;
    using com.fennozo.CRS.Windows.AppSettingsOptions;

    /// <summary>
    /// Functions to get app-folders
    /// </summary>
    public class DeviceHelperFunctions : GlobalHelperFunctions, IDeviceHelperFunctions
    {
        private readonly AppSettings _appSettings;
        private readonly IFileSystemService _fileSystemService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">For logging purposes</param>
        /// <param name="appSettings">The app settigns from appsettings.json</param>
        /// <param name="fileSystemService">The file service used to perform actions on files and directories</param>
        public DeviceHelperFunctions(ILogger<DeviceHelperFunctions> logger, IOptions<AppSettings> appSettings, IFileSystemService fileSystemService)
            : base(logger)
        {
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }
            // The options value is read once here, so every path below uses the settings present
            // when this instance was built.
            _appSettings = appSettings.Value;
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        }

        /// <summary>
        /// Gets the app's root folder in the common application data folder
        /// </summary>
        public string RootPath
        {
            get
            {
                // Recomputed on every access. It sits under the machine-wide common application
                // data folder, so all users on the machine share it, and renaming either fixed
                // segment moves all app data.
                return _fileSystemService.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fennozo Rescue Solutions", "Crash Recovery System");
            }
        }

        /// <summary>
        /// True if the user is an administrator and the app is elevated
        /// </summary>
        public bool IsUserAdministratorAndIsElevated => IsUserAdministrator() && UACHelper.UACHelper.IsElevated;

        /// <summary>Gets the app's data folder path from settings</summary>
        public string GetDataFolderPath()
        {
            return _fileSystemService.CombinePaths(RootPath, _appSettings.DataFolder);
        }

        /// <summary>Gets the app's temp folder path from settings</summary>
        public string GetTempFolderPath()
        {
            return _fileSystemService.CombinePaths(RootPath, _appSettings.TempFolder);
        }

        /// <summary>
        /// gets the temp fordler path for downloading
        /// </summary>
        /// <returns></returns>
        public string GetDownloadFolderPath()
        {
            // Nested inside the temp folder, so it moves whenever the TempFolder setting changes.
            return _fileSystemService.CombinePaths(GetTempFolderPath(), "Download");
        }

        /// <summary>
        /// Gets the app's logo folder path from settings
        /// </summary>
        public string GetLogosFolderPath()
        {
            return _fileSystemService.CombinePaths(RootPath, _appSettings.LogosFolder);
        }

        /// <summary>Gets the app's log folder path from settings</summary>
        public string GetLogFolderPath()
        {
            return _fileSystemService.CombinePaths(RootPath, _appSettings.LogFolder);
        }

        /// <summary>
        /// Gets the licence Agreements folder for the html files downloaded from www
        /// </summary>
        /// <returns>string folder path</returns>
        public string GetLicenceAgreementFolderPath()
        {
            return _fileSystemService.CombinePaths(RootPath, _appSettings.LicenceAgreementFolder);
        }

        /// <summary>
        /// Gets the privacyStatement folder for the html files downloaded from www
        /// </summary>
        /// <returns>string folder path</returns>
        public string GetPrivacyStatementFolderPath()
        {
            return _fileSystemService.CombinePaths(RootPath, _appSettings.PrivacyStatementFolder);
        }

        /// <summary>
        /// Gets the frequently asked questions folder for the local html files
        /// </summary>
        /// <returns>string folder path</returns>
        public string GetFAQFolderPath()
        {
            return _fileSystemService.CombinePaths(RootPath, _appSettings.FAQFolder);
        }

        public string GetDatabasePath()
        {
            // Built the same way as GetDataFolderPath, so the database always lives in the data
            // folder. Renaming the file leaves an existing database behind.
            var dataFolder = _fileSystemService.CombinePaths(RootPath, _appSettings.DataFolder);

            return _fileSystemService.CombinePaths(dataFolder, "crs_selection.sqlite");
        }

        /// <summary>Checks if the currently logged in user is member of the administrators group</summary>
        /// <returns>True is the user is member of the administrators group</returns>
        public bool IsUserAdministrator()
        {
            ALogger.LogTrace($"Executing {nameof(DeviceHelperFunctions)}::{nameof(IsUserAdministrator)}");

            // Checks group membership only; elevation is checked separately in
            // IsUserAdministratorAndIsElevated.
            var retval = UACHelper.UACHelper.IsAdministrator;

            // Logged at Information on every call, including each read of
            // IsUserAdministratorAndIsElevated.
            ALogger.LogInformation(
                "User is " + (retval ? "" : "not ") + "an administrator");

            return retval;
        }
    }
}
