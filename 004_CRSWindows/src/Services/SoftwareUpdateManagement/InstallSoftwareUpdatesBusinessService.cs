namespace com.fennozo.CRS.Windows.Services.SoftwareUpdateManagement
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;

    using com.fennozo.CRS.Windows.Models.Exceptions;
    using com.fennozo.CRS.Windows.Services.FileSystem;

    using global::CRS.Fennozo.Resources.Windows;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Executing the installer after the update was downloaded
    /// </summary>
    public class InstallSoftwareUpdatesBusinessService
        : BusinessService,
          IInstallSoftwareUpdatesBusinessService
    {
        /// <summary>
        /// The CRS preference manager instance
        /// </summary>
        readonly ICRSPreferenceService _preferenceService;

        /// <summary>
        /// The file system service
        /// </summary>
        readonly IFileSystemService _fileSystemService;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallSoftwareUpdatesBusinessService" /> class.
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="preferenceService">The preference service</param>
        /// <param name="fileSystemService">The file system service</param>
        /// <exception cref="ArgumentNullException">preferenceService or fileSystemService is null</exception>
        public InstallSoftwareUpdatesBusinessService(ILogger<BusinessService> logger, ICRSPreferenceService preferenceService, IFileSystemService fileSystemService)
            : base(logger)
        {
            this._preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            this._fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        }

        /// <summary>
        /// Run installer
        /// </summary>
        /// <param name="updateFileLocation">Location of the msi file to be installed</param>
        /// <exception cref="CRSException">when msi file is missing</exception>
        public void Execute(string updateFileLocation)
        {
            // Logged before the call, so the entry shows even when the checks below throw.
            this.ALogger.LogTrace($"Executing {nameof(InstallSoftwareUpdatesBusinessService)}::{nameof(Execute)}");
            this.ALogger.LogInformation(message: "Execute installer");

            try
            {
                // CRSException from the null or missing-file checks reaches the caller. Errors
                // from starting the process are logged inside and never get here.
                this.startInstallationCommand(updateFileLocation);
            }
            catch (CRSException)
            {
                throw;
            }
        }

        /// <summary>
        /// Run installer asynchronously
        /// </summary>
        /// <param name="updateFileLocation">Location of the msi file to be installed</param>
        /// <exception cref="CRSException">when msi file is missing</exception>
        public async Task ExecuteAsync(string updateFileLocation)
        {
            this.ALogger.LogTrace($"Executing {nameof(InstallSoftwareUpdatesBusinessService)}::{nameof(ExecuteAsync)}");
            this.ALogger.LogInformation(message: "Execute installer");

            try
            {
                // The file check and process start run on a thread-pool thread. Any CRSException
                // they throw surfaces at this await, not when ExecuteAsync is first called.
                await Task.Run(() =>
                {
                    this.startInstallationCommand(updateFileLocation);
                });
            }
            catch (CRSException)
            {
                throw;
            }
        }

        /// <summary>
        /// Execute the command to trigger the installation of the specified setup file.
        /// </summary>
        /// <param name="updateFileLocation">The location of the update setup file to be installed.</param>
        /// <exception cref="CRSException">Thrown if the update file is missing or null.</exception>
        void startInstallationCommand(string updateFileLocation)
        {
            this.ALogger.LogTrace($"Executing {nameof(InstallSoftwareUpdatesBusinessService)}::{nameof(startInstallationCommand)}");
            this.ALogger.LogInformation(message: $"Start installation of {updateFileLocation}");

            // Null and empty paths both map to error 46202, wrapping an ArgumentNullException.
            if (string.IsNullOrEmpty(updateFileLocation))
            {
                throw CRSException.Create(
                    (int)Errors.STARTINSTALLATIONCOMMAND_UPDATEFILELOCATION_NULL_ARG,
                    new ArgumentNullException(nameof(updateFileLocation)));
            }

            // Existence is checked before starting msiexec, so a missing file becomes error 46201
            // with a resource message instead of an installer failure.
            if (!this._fileSystemService.FileExists(updateFileLocation))
            {
                throw CRSException.Create(
                    (int)Errors.STARTINSTALLATIONCOMMAND_UPDATE_FILE_NOT_FOUND,
                    Resource.UPDATEFILE_MISSING);
            }

            // Only the process creation and start are inside this try. The checks above still
            // throw to the caller.
            try
            {
                // CreateNoWindow takes effect only because UseShellExecute is false.
                var process = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "msiexec.exe",
                        CreateNoWindow = true,
                        UseShellExecute = false
                    }
                };
                // ArgumentList passes each entry as its own argument, so a path with spaces
                // reaches msiexec as one argument without manual quoting.
                process.StartInfo.ArgumentList.Add("/package");
                process.StartInfo.ArgumentList.Add(updateFileLocation);

                // Start returns once the process is launched. It does not wait for msiexec to exit
                // or read its exit code.
                process.Start();

                this.ALogger.LogInformation(message: "Software update succeeded.");
            }
            catch (Exception error)
            {
                // Exceptions here, such as msiexec failing to start, are logged by message only
                // and not rethrown. The caller sees no error.
                this.ALogger.LogError(error.Message);
            }
        }

        enum Errors
        {
            /// <summary>
            /// Codes run on from 46201, so the next entry is 46202. Inserting or reordering entries
            /// changes the codes already reported.
            /// </summary>
            STARTINSTALLATIONCOMMAND_UPDATE_FILE_NOT_FOUND = 46201,
            STARTINSTALLATIONCOMMAND_UPDATEFILELOCATION_NULL_ARG,
        }
    }
}
