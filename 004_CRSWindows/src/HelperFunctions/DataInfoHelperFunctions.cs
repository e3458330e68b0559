using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    using com.fennozo.CRS.Windows.Models;
    using com.fennozo.CRS.Windows.Models.Exceptions;
    using com.fennozo.CRS.Windows.Services.Compression.Data;
    using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
    using com.fennozo.CRS.Windows.Services.FileSystem;
    using com.fennozo.CRSGlobals.Models;
    using com.fennozo.CRSSubscription;

    /// <summary>
    /// Helper functions for the data files install etc.
    /// </summary>
    public class DataInfoHelperFunctions : GlobalHelperFunctions, IDataInfoHelperFunctions
    {
        #region Private properties
        /// <summary>The Device helper function providing access to several 'app folders'</summary>
        readonly IDeviceHelperFunctions _deviceHelperFunctions;
        /// <summary>To unzip the data files in the package</summary>
        readonly IZipCompressedDataHandler _zipHandler;
        /// <summary>Service to read and write files to disk</summary>
        private readonly IFileSystemService _fileSystemService;
        private readonly ILocalDataAccessService _dataAccessService;
        /// <summary>True if the data files are copied to the install folder. If false, no data files are installed.</summary>
        private bool _initialInstallation;
        /// <summary>
        /// Starts false and is reset at the start of every CheckDataFilesAsync. It only becomes
        /// true after a full match of database files to disk files.
        /// </summary>
        private bool _validDataFiles;
        /// <summary>
        /// Holds the resolved data, temp and logos folders plus the database path. The folders stay
        /// empty until checkAppFolders runs.
        /// </summary>
        private com.fennozo.CRS.Windows.Models.DataInfo _dataInfo;
        #endregion

        #region Constructor
        /// <summary>Constructor</summary>
        /// <param name="logger">An ILogger object to log to</param>
        /// <param name="zipHandler">An ICompressedDataHandler object to un-zip data files</param>
        /// <param name="deviceHelperFunctions">An IDeviceHelperFunctions object to request several app folders</param>
        /// <param name="fileSystemService">An IFileSystemService to read and write to disk</param>
        public DataInfoHelperFunctions(ILogger<DataInfoHelperFunctions> logger
            , IZipCompressedDataHandler zipHandler
            , IDeviceHelperFunctions deviceHelperFunctions
            , IFileSystemService fileSystemService
            , ILocalDataAccessService dataAccessService)
            : base(logger)
        {
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _zipHandler = zipHandler ?? throw new ArgumentNullException(nameof(zipHandler));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
            _dataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
            
            _dataInfo = new com.fennozo.CRS.Windows.Models.DataInfo();
            _initialInstallation = false;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// True if the data files were copied to the destination folder
        /// </summary>
        public bool InitialInstallation
        {
            get { return _initialInstallation; }
            private set
            {
                if (value != _initialInstallation)
                {
                    _initialInstallation = value;
                }
            }
        }

        /// <summary>True if the data fles in the destination folder are valid for this app version</summary>
        public bool ValidDataFiles
        {
            get { return _validDataFiles; }
            private set
            {
                if (value != _validDataFiles)
                {
                    _validDataFiles = value;
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Loads other data needed
        /// </summary>
        /// <param name="progressStatus"></param>
        /// <returns></returns>
        public async Task LoadDataAsync(IProgress<string> progressStatus = null)
        {
            // Folders must be resolved first, because checkLogosAsync builds the logo path from
            // LogosPath.
            checkAppFolders();
            await checkLogosAsync(progressStatus);
        }

        /// <summary>
        /// Very rudimentary check if the data files present are valid for this app version, subscription type and current data file version
        /// </summary>
        /// <param name="subscriptionInfo">Subscriptioninfo object, hence license type</param>
        /// <param name="progressStatus"></param>
        /// <returns></returns>
        public async Task CheckDataFilesAsync(SubscriptionInfo subscriptionInfo, IProgress<string> progressStatus = null)
        {
            if (subscriptionInfo == null)
            {
                throw CRSException.Create((int)Errors.CHECKDATAFILES_SUBSCRIPTION_INFO_NULL, new ArgumentNullException(nameof(subscriptionInfo)));
            }

            // Reset before any early return, so every path that leaves without a full match
            // reports invalid data files.
            ValidDataFiles = false;
            IReadOnlyList<VehicleGraphic> graphicFilesFromDatabase = null;
            List<string> graphicFilesFromHardDrive = null;
            progressStatus?.Report(Resource.VALIDATING_DATA_FILES);

            // Lets this check run even when LoadDataAsync has not been called, since the folder
            // paths start unset.
            if (string.IsNullOrWhiteSpace(_dataInfo.DataPath) || string.IsNullOrWhiteSpace(_dataInfo.TempPath) || string.IsNullOrWhiteSpace(_dataInfo.LogosPath))
            {
                checkAppFolders();
            }
            _dataInfo.DBPath = _fileSystemService.CombinePaths(_dataInfo.DataPath, "crs_selection.sqlite");
            // Without a database file there is nothing to compare against, so the method returns
            // and the files stay invalid.
            if (_fileSystemService.FileExists(_dataInfo.DBPath))
            {
                try
                {
                    graphicFilesFromDatabase = await _dataAccessService.GetVehicleFileList();
                }
                catch (Exception dbException)
                {
                    // Any database read failure is rethrown as code 38606, keeping the original
                    // exception as inner.
                    throw CRSException.Create((int)Errors.CHECKDATAFILES_GETVEHICLEFILES_FAILED, dbException);
                }
            }
            else
            {
                return;
            }
            // Only full-mode subscriptions get the disk comparison; every other mode leaves
            // ValidDataFiles false.
            if (!subscriptionInfo.InFullMode())
            {
                return;
            }

            // Fewer than 20 records counts as an incomplete database. For example, 19 rows returns
            // invalid without reading the disk.
            if (graphicFilesFromDatabase == null || graphicFilesFromDatabase.Count < 20)
            {
                return;
            }
            // The search pattern is "*.mpfz", so only packed graphic files are listed.
            graphicFilesFromHardDrive = _fileSystemService.GetDirectoryContent(_dataInfo.DataPath, string.Format("*{0}", ".mpfz"));
            try
            {
                // An empty folder skips the comparison and leaves the files invalid. Except uses
                // exact, case-sensitive string equality, so a database file only matches a disk
                // entry in the same "{nr}.mpfz" form.
                if (graphicFilesFromHardDrive.Count > 0)
                {
                    // compare the hard drive graphic files to the vehile file list in the database
                    if (graphicFilesFromDatabase
                            .Select(g => $"{g.VehicleGraphicVehicleFileNr}{".mpfz"}")
                            .ToList()
                            .Except(graphicFilesFromHardDrive)
                            .Count() == 0)
                    {
                        // Valid means every database file number has a disk entry, while extra
                        // files on disk are ignored. For example, database {101, 102} against disk
                        // {101.mpfz, 102.mpfz, 103.mpfz} is valid, and against disk {101.mpfz} it
                        // is not.
                        _validDataFiles = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw CRSException.Create((int)Errors.CHECKDATAFILES_GETVEHICLEFILES_GENERAL_ERROR, ex);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Sets the local properties to the expected folder path folders
        /// </summary>
        private void checkAppFolders()
        {
            // A missing folder sets InitialInstallation, so creating any one of the three is
            // enough to flag a first install.
            _dataInfo.DataPath = CreateSubFolder(_deviceHelperFunctions.GetDataFolderPath());
            _dataInfo.TempPath = CreateSubFolder(_deviceHelperFunctions.GetTempFolderPath());
            _dataInfo.LogosPath = CreateSubFolder(_deviceHelperFunctions.GetLogosFolderPath());
        }

        /// <summary>Checks if the footer logo resource is copied to the appliocation's logo folder, copies it when not</summary>
        private async Task checkLogosAsync(IProgress<string> progressStatus = null)
        {
            // The logo is only copied when this file is absent, so an existing file is never
            // overwritten.
            string imagePath = _fileSystemService.CombinePaths(_dataInfo.LogosPath, "crs_footer_logo.svg");
            if (!_fileSystemService.FileExists(imagePath))
            {
                progressStatus?.Report(Resource.COPY_FOOTER_LOGO_PACKAGE);
                // Embedded resource names are the default namespace followed by the folder path,
                // joined by dots.
                await getObjectFromResourceAsync("com.fennozo.CRS.Windows.Images.crs_footer_logo.svg", imagePath);
            }
        }

        /// <summary>Gets an object from the (embedded) assembly resource to output path</summary>
        /// <param name="resourcePath">The full (namespace-like) path to the resource</param>
        /// <param name="outputPath">The complete full output path</param>
        private async Task getObjectFromResourceAsync(string resourcePath, string outputPath)
        {
            if (string.IsNullOrEmpty(resourcePath))
            {
                throw CRSException.Create((int)Errors.GETOBJECTFROMRESOURCE_RESOURCEPATH_ARG_NULL_EXCEPTION, new ArgumentNullException(nameof(resourcePath)));
            }

            if (string.IsNullOrEmpty(outputPath))
            {
                throw CRSException.Create((int)Errors.GETOBJECTFROMRESOURCE_OUTPUTPATH_ARG_NULL_EXCEPTION, new ArgumentNullException(nameof(outputPath)));
            }

            // Resources are read from the assembly that defines Constants, so the logo must be
            // embedded in that assembly.
            Assembly resourceAssembly = typeof(Constants).GetTypeInfo().Assembly;

            // Extraction runs on a thread-pool thread so that the awaiting caller is not held up
            // by file I/O.
            await Task.Run(() =>
            {
                _fileSystemService.ExtractFromResource(resourceAssembly, resourcePath, outputPath);
            });
        }

        /// <summary>Creates a sub folder in the data folder for incoming files</summary>
        /// <param name="folderPath">A string with the folder path</param>
        private string CreateSubFolder(string folderPath)
        {
            string folderName = string.Empty;
            // When the folder has to be created, the returned path is the created directory's
            // FullName rather than the input string.
            if (!_fileSystemService.DirectoryExists(folderPath))
            {
                InitialInstallation = true;
                folderName = _fileSystemService.CreateDirectory(folderPath).FullName; //actually creates the folder
            }
            else
            {
                folderName = folderPath;
            }
            return folderName;
        }
        #endregion

        /// <summary>
        /// Values are the numeric codes passed to CRSException.Create, so changing one changes the
        /// reported error.
        /// </summary>
        private enum Errors : int
        {
            GETOBJECTFROMRESOURCE_RESOURCEPATH_ARG_NULL_EXCEPTION = 38601,
            GETOBJECTFROMRESOURCE_OUTPUTPATH_ARG_NULL_EXCEPTION = 38602,
            REMOVELOCALFILE_PATH_ARG_NULL_EXCEPTION = 38604,
            CHECKDATAFILES_SUBSCRIPTION_INFO_NULL = 38605,
            CHECKDATAFILES_GETVEHICLEFILES_FAILED = 38606,
            CHECKDATAFILES_GETVEHICLEFILES_GENERAL_ERROR = 38607,
        }
    }
}
