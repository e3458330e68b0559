/*
 * Loads and saves the background scheduler settings as a JSON file kept under the device root
 * path. Load and Save both check that the configured file name and the root path are non-blank,
 * throwing a CRSException with a code from Errors otherwise. They then join the two parts through
 * the file-system service. Load reads the file when it exists; otherwise it writes a default file
 * through createSchedulerInfoJsonFile and returns a default instance. Save overwrites the file
 * with the given object.
 */
namespace com.fennozo.CRS.Windows.Services
{
    #region using Directives

    using System;
    using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
    using System.IO;
    using com.fennozo.CRS.Windows.AppSettingsOptions;
    using com.fennozo.CRS.Windows.HelperFunctions;
    using com.fennozo.CRS.Windows.Models;
    using com.fennozo.CRS.Windows.Models.Exceptions;
    using com.fennozo.CRS.Windows.Services.FileSystem;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;

    #endregion

    public class CRSBackgroundSchedulerInfoService : ICRSSchedulerInfoService
    {
        #region Data

        /// <summary>
        /// Codes 46501 to 46505 are passed to CRSException.Create. Each member name records the
        /// method and the value found blank.
        /// </summary>
        private enum Errors
        {
            LOAD_CRSSCHEDULERINFOFILE_NULL_REFERENCE_EXCEPTION = 46501,
            LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION = 46502,
            SAVE_CRSSCHEDULERINFO_NULL_REFERENCE_EXCEPTION = 46503,
            SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 46504,
            CREATESCHEDULERINFOJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 46505,
        }

        /// <summary>
        /// The options value is taken once in the constructor. CRSSchedulerInfoFile is read from it
        /// on each Load and Save.
        /// </summary>
        private readonly AppSettings _appSettings;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly IFileSystemService _fileSystemService;
        #endregion

        #region Constructors

        public CRSBackgroundSchedulerInfoService(IOptions<AppSettings> appSettings,
            IDeviceHelperFunctions deviceHelperFunctions,
            IFileSystemService fileSystemService)
        {
            // appSettings is checked before .Value is read, so a null options wrapper fails with a
            // named ArgumentNullException rather than a NullReferenceException.
            if (appSettings == null) throw new ArgumentNullException("appSettings");

            _appSettings = appSettings.Value;
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException("deviceHelperFunctions");
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException("fileSystemService");
        }

        #endregion

        #region Public Methods
        public BackgroundSchedulerInfo Load()
        {
            // This default instance is returned when the file does not exist yet, so a first run
            // gets default settings instead of an error.
            BackgroundSchedulerInfo schedulerInfo = new BackgroundSchedulerInfo();
            string filePath;
            if (string.IsNullOrWhiteSpace(_appSettings.CRSSchedulerInfoFile))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "CRSSchedulerInfoFile");
                throw CRSException.Create((int)Errors.LOAD_CRSSCHEDULERINFOFILE_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
                throw CRSException.Create((int)Errors.LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            filePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSSchedulerInfoFile);

            if (_fileSystemService.FileExists(filePath))
            {
                using (var reader = _fileSystemService.OpenTextFile(filePath))
                {
                    // A fresh Newtonsoft serializer with default settings does the reading. The
                    // using block disposes the reader before the result is returned.
                    schedulerInfo = (BackgroundSchedulerInfo)new JsonSerializer().Deserialize(reader, typeof(BackgroundSchedulerInfo));
                }
            }
            else
            {
                // The newly written file is not read back. The caller gets the in-memory default
                // above, which has the same content as what was written.
                createSchedulerInfoJsonFile(filePath);
            }

            return schedulerInfo;
        }

        public void Save(BackgroundSchedulerInfo schedulerInfo)
        {
            string filePath;
            // Checks run in this order: argument, file name, root path. The first one that fails
            // throws, and nothing is written.
            if (schedulerInfo == null)
            {
                throw CRSException.Create((int)Errors.SAVE_CRSSCHEDULERINFO_NULL_REFERENCE_EXCEPTION, new ArgumentNullException("schedulerInfo"));
            }

            if (string.IsNullOrWhiteSpace(_appSettings.CRSSchedulerInfoFile))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "CRSSchedulerInfoFile");
                throw CRSException.Create((int)Errors.SAVE_CRSSCHEDULERINFO_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
                throw CRSException.Create((int)Errors.SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            filePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSSchedulerInfoFile);

            // Serializes the whole object, replacing any existing content of the file.
            _fileSystemService.SerializeToFile(filePath, schedulerInfo);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Ensures the file's folder exists under RootPath and writes an empty
        /// BackgroundSchedulerInfo there. Only the last segment of the file's folder is reused. For
        /// example, with RootPath C:\Data and the file at C:\Data\Cfg\sched.json, the folder name
        /// is Cfg and C:\Data\Cfg is created.
        /// </summary>
        private void createSchedulerInfoJsonFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
                throw CRSException.Create((int)Errors.CREATESCHEDULERINFOJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }
            var directoryName = _fileSystemService.GetFileInfo(filePath).Directory!.Name;
            _fileSystemService.CreateDirectory(_fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, directoryName));
            // The file is checked again so that an existing file is never replaced with defaults.
            if (!_fileSystemService.FileExists(filePath))
            {
                _fileSystemService.SerializeToFile(filePath, new BackgroundSchedulerInfo());
            }
        }
        #endregion
    }
}
