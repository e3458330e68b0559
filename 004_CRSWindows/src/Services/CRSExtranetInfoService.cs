/*
 * Loads and saves the extranet information as a JSON file under the device root path, following
 * the same steps as the scheduler-info service. Load and Save each check that the configured file
 * name and the root path are non-blank, throwing a CRSException with a code from Errors otherwise.
 * They then join the two parts through the file-system service. Load deserializes the file when it
 * exists; otherwise it writes a default file and returns a default object. Save overwrites the
 * file with the object it is given.
 */
namespace com.fennozo.CRS.Windows.Services
{
    #region using Directives

    using System;
    using System.IO;


    using com.fennozo.CRS.Windows.AppSettingsOptions;
    using com.fennozo.CRS.Windows.HelperFunctions;
    using com.fennozo.CRS.Windows.Models.Exceptions;
    using com.fennozo.CRS.Windows.Models.ExtranetInfo;
    using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
    using com.fennozo.CRS.Windows.Services.FileSystem;

    using Microsoft.Extensions.Options;

    using Newtonsoft.Json;
    #endregion

    public class CRSExtranetInfoService : ICRSExtranetInfoService
    {
        #region Data

        /// <summary>
        /// Codes 42101 to 42117 are passed to CRSException.Create. The member names record the
        /// method and the check involved.
        /// </summary>
        private enum Errors
        {
            LOAD_DIRECTORY_NOT_FOUND_EXCEPTION = 42101,
            LOAD_CRSEXTRANETINFOFILE_NULL_REFERENCE_EXCEPTION = 42102,
            LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42103,
            LOAD_FILE_NOT_FOUND_EXCEPTION = 42104,
            LOAD_ARGUMENT_NULL_EXCEPTION = 42105,
            LOAD_ARGUMENT_EXCEPTION = 42106,
            LOAD_GENERAL_EXCEPTION = 42107,
            SAVE_EXTRANETINFO_NULL_ARGUMENT = 42108,
            SAVE_CRSEXTRANETINFOFILE_NULL_REFERENCE_EXCEPTION = 42109,
            SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42110,
            SAVE_DIRECTORY_NOT_FOUND_EXCEPTION = 42111,
            SAVE_FILE_NOT_FOUND_EXCEPTION = 42112,
            SAVE_ARGUMENT_NULL_EXCEPTION = 42113,
            SAVE_ARGUMENT_EXCEPTION = 42114,
            SAVE_GENERAL_EXCEPTION = 42115,
            CREATEEXTRANETINFOJSONFILE_FILEPATH_NULL_ARGUMENT = 42116,
            CREATEEXTRANETINFOJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42117,
        }

        private readonly AppSettings _appSettings;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        /// <summary>
        /// All path joining, existence checks and (de)serialization go through this service, so
        /// nothing in this class touches the disk directly.
        /// </summary>
        private readonly IFileSystemService _filesystemService;

        #endregion

        #region Constructors

        public CRSExtranetInfoService(IOptions<AppSettings> appSettings,
            IDeviceHelperFunctions deviceHelperFunctions,
            IFileSystemService fileSystemService)
        {
            // Checked before .Value is read, so a missing options object fails with a named
            // ArgumentNullException.
            if (appSettings == null) throw new ArgumentNullException("appSettings");

            _appSettings = appSettings.Value;
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException("deviceHelperFunctions");
            _filesystemService = fileSystemService ?? throw new ArgumentNullException("fileSystemService");
        }
        #endregion

        #region Public Methods
        public CRSExtranetInfo Load()
        {
            // Returned unchanged when the file is missing, so a first run yields default extranet
            // info.
            CRSExtranetInfo info = new CRSExtranetInfo();
            string filePath;

            // Settings are validated before any disk access. The file name must be non-blank and
            // is taken relative to RootPath.
            if (string.IsNullOrWhiteSpace(_appSettings.CRSExtranetInfoFile))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "CRSExtranetInfoFile");
                throw CRSException.Create((int)Errors.LOAD_CRSEXTRANETINFOFILE_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
                throw CRSException.Create((int)Errors.LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            // Both parts were checked as non-blank just above, so the join always receives two
            // usable values.
            filePath = _filesystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSExtranetInfoFile);


            // Deserialization is delegated to the file-system service with the target type as a
            // type argument. When the file is missing, a default file is created and the empty
            // info from above is returned.
            if(_filesystemService.FileExists(filePath))
                info = _filesystemService.DeserializeFromFile<CRSExtranetInfo>(filePath);
            else
                createExtranetInfoJsonFile(filePath);

            return info;
        }

        public void Save(CRSExtranetInfo extranetInfo)
        {
            string filePath;

            // Checks run in this order: argument, file name, root path. The first one that fails
            // throws, and the file is left untouched.
            if (extranetInfo == null)
            {
                throw CRSException.Create((int)Errors.SAVE_EXTRANETINFO_NULL_ARGUMENT, new ArgumentNullException("extranetInfo"));
            }

            if (string.IsNullOrWhiteSpace(_appSettings.CRSExtranetInfoFile))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "CRSExtranetInfoFile");
                throw CRSException.Create((int)Errors.SAVE_CRSEXTRANETINFOFILE_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
                throw CRSException.Create((int)Errors.SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(errorMessage));
            }

            filePath = _filesystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSExtranetInfoFile);

            // Replaces the whole file with the serialized object.
            _filesystemService.SerializeToFile(filePath, extranetInfo);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Ensures the target folder exists under RootPath and writes a default CRSExtranetInfo,
        /// but only while the file is still missing. The folder is RootPath plus the last segment
        /// of filePath's folder. For example, with RootPath C:\Data and the file at
        /// C:\Data\Info\extranet.json, C:\Data\Info is created.
        /// </summary>
        private void createExtranetInfoJsonFile(string filePath)
        {
            // A blank path is rejected with its own code before any file info is built from it.
            if(string.IsNullOrWhiteSpace(filePath))
                throw CRSException.Create((int)Errors.CREATEEXTRANETINFOJSONFILE_FILEPATH_NULL_ARGUMENT,  
                                                            new ArgumentNullException("filePath"));

            if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
            {
                var errorMessage = string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
                throw CRSException.Create((int)Errors.CREATEEXTRANETINFOJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION,
                                                            new NullReferenceException(errorMessage));
            }

            var directoryName = _filesystemService.GetFileInfo(filePath).Directory!.Name;
            _filesystemService.CreateDirectory(_filesystemService.CombinePaths(_deviceHelperFunctions.RootPath, directoryName));
            // The file is checked again so that an existing file is never overwritten with
            // defaults.
            if (!_filesystemService.FileExists(filePath))
            {
                _filesystemService.SerializeToFile(filePath, new CRSExtranetInfo());
            }
        }
        #endregion
    }
}
