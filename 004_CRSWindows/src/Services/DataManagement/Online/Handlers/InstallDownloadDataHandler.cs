/*
 * Installs files already downloaded for a data release, as the middle link of the chain that
 * ProcessDownloadDataBusinessService builds: get, then install, then cleanup. HandleAsync walks
 * the updates in order and picks one action per file from its extension. Archives are extracted
 * into the data folder, installer packages go to the software update installer, and anything else
 * is copied into the data folder. Each source path is the download folder, then the release name,
 * then the file name. Failures are reported as canceled and rethrown as CRSException with this
 * class's codes, and the successor runs only once the loop ends without an exception.
 */
using System.IO;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.Compression;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.SoftwareUpdateManagement;
using com.fennozo.DrasaZo.Models;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using SQLite;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online.Handlers
{
    /// <summary>
    /// Represents a concretely typed chain of responsibility link that installs download data files.
    /// </summary>
    public class InstallDownloadDataHandler : DownloadDataHandler, IInstallDownloadDataHandler
    {
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly IProcessCompressedDataBusinessService _processCompressedDataBusinessService;
        private readonly IInstallSoftwareUpdatesBusinessService _installSoftwareUpdatesBusinessService;
        /// <summary>
        /// Extensions are matched with List.Contains, which compares exactly and case-sensitively.
        /// Entries need the leading dot, and "data.ZIP" would not count as an archive.
        /// </summary>
        private List<string> _compressedFileTypes = new List<string>() { ".zip" };
        /// <summary>
        /// This list is checked only after the compressed list, so an extension in both lists would
        /// be extracted and never installed.
        /// </summary>
        private List<string> _executableFileTypes = new List<string>() { ".msi" };

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallDownloadDataHandler"/> class.
        /// </summary>
        /// <param name="logger">A generic interface for specialized global loggers allowing us to add extra log output.</param>
        /// <param name="deviceHelperFunctions">Device helper functions object.</param>
        /// <param name="processCompressedDataBusinessService">Process compressed data business service object.</param>
        /// <param name="installSoftwareUpdatesBusinessService">Install software updates business service object.</param>
        /// <param name="fileSystemService">File system service object.</param>
        /// <exception cref="ArgumentNullException">Throws exception in case deviceHelperFunctions, processCompressedDataBusinessService, installSoftwareUpdatesBusinessService or fileSystemService is null.</exception>
        public InstallDownloadDataHandler(
            ILogger<InstallDownloadDataHandler> logger,
            IDeviceHelperFunctions deviceHelperFunctions,
            IProcessCompressedDataBusinessService processCompressedDataBusinessService,
            IInstallSoftwareUpdatesBusinessService installSoftwareUpdatesBusinessService,
            IFileSystemService fileSystemService)
            : base(logger, fileSystemService)
        {
            // The logger and file system service go to the base DownloadDataHandler. These three
            // are checked here, so a missing one fails at construction rather than midway through
            // installing files.
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _processCompressedDataBusinessService = processCompressedDataBusinessService ?? throw new ArgumentNullException(nameof(processCompressedDataBusinessService));
            _installSoftwareUpdatesBusinessService = installSoftwareUpdatesBusinessService ?? throw new ArgumentNullException(nameof(installSoftwareUpdatesBusinessService));
        }

        /// <summary>
        /// Loops through updateFiles and extracts compressed files (calling SQLiteAsyncConnection.ResetPool for selectiondb);
        /// or, based on the file extension, kicks off a software installation operation or copies the file.
        /// </summary>
        /// <param name="updates">A collection of updates to be downloaded.</param>
        /// <param name="databaseRelease">A release version such as "2022-12", or "2023-01".</param>
        /// <param name="cancellationTokenSource">A signal, sent to the token's CancelAfter and Cancel methods, or assigned to its IsCancellationRequested property.</param>
        /// <param name="statusReport">Provides a handler for progress updates.</param>
        /// <returns>Generic task object.</returns>
        /// <exception cref="CRSException">Is thrown when null parameter is detected otherwise a specific CRS error is thrown.</exception>
        public override async Task HandleAsync(IEnumerable<UpdateFile> updates, string databaseRelease, CancellationTokenSource cancellationTokenSource, IProgress<DownloadStatusReport> statusReport)
        {
            // Sanity checks and local variables
            ALogger.LogInformation("HandleAsync :: Install the downloaded update(s)");

            // A null collection is rejected before any status is reported, with code 36210.
            if (updates == null)
            {
                throw CRSException.Create((int)Errors.HANDLEASYNC_UPDATES_NULL_ARG, new ArgumentNullException(nameof(updates)));
            }

            // If cancellation was already requested, the method returns without reporting
            // anything, touching a file or calling the successor. The rest of the chain is
            // therefore skipped too.
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                // Set status to processing so that we don't get multiple downloads running concurrently
                statusReport.Report(new DownloadStatusReport()
                {
                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_PROCESSING
                });

                string sourceFile = string.Empty;
                string destinationFile = string.Empty;
                string executableFile = string.Empty;

                // This process is relatively quick, so we don't need to check the cancelationToken status at every step
                try
                {
                    // Files are handled one at a time in collection order. The first exception
                    // ends the loop: later files are neither installed nor copied, while files
                    // already handled stay in place.
                    foreach (UpdateFile update in updates)
                    {
                        // Each file takes exactly one branch. The compressed check runs first,
                        // then the executable check, and everything else is copied, including
                        // names with no extension.
                        ALogger.LogInformation("HandleAsync :: Handle file " + update.FileName); if (isCompressedFile(update.FileName))
                        {
                            // This is an ordinal, case-sensitive substring test on the whole file
                            // name, so any archive whose name contains "selection" takes this
                            // branch.
                            if (update.FileName.Contains("selection"))
                            {
                                ALogger.LogInformation("HandleAsync :: Install database-selection file. Reset SQLlite connection pool.");
                                // sqlite-net's ResetPool closes the pooled async connections. No
                                // pooled connection then holds the selection database open while
                                // the archive is extracted into the data folder.
                                SQLiteAsyncConnection.ResetPool();

                                
                                statusReport.Report(new DownloadStatusReport()
                                {
                                    Report = Resource.EXTRACTING_VEHICLE_SELECTION_DB,
                                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_PROCESSING
                                });                      
                            }
                            else
                            {
                                statusReport.Report(new DownloadStatusReport()
                                {
                                    Report = Resource.EXTRACTING_DATA_FILE,
                                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_PROCESSING
                                });
                            }

                            try
                            {
                                ALogger.LogInformation("HandleAsync :: start extracting " + update.FileName + " "); ;

                                // For databaseRelease "2023-01" and file data.zip, the archive is
                                // read from <download folder>/2023-01/data.zip and unpacked into
                                // the data folder. The update itself is passed along with the
                                // paths.
                                await this._processCompressedDataBusinessService.ExtractFileAsync(new Compression.Models.CompressedFileInfoModel()
                                {
                                    DestinationDirectoryName = this._deviceHelperFunctions.GetDataFolderPath(),
                                    SourceArchiveFileName = this.FileSystemService.CombinePaths(this._deviceHelperFunctions.GetDownloadFolderPath(), databaseRelease, update.FileName)
                                }, update);
                            }
                            catch (CRSException cRSException)
                            {
                                // A CRSException from extraction keeps its own error code in the
                                // canceled report and is rethrown unchanged. The outer
                                // CRSException catch then passes it on without wrapping it again.
                                ALogger.LogError(cRSException.ToString());

                                statusReport.Report(new DownloadStatusReport()
                                {
                                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                                    ErrorInfo = new ErrorInfoModel()
                                    {
                                        Code = cRSException.ErrorCode
                                    }
                                });

                                throw;
                            }
                            catch (Exception ex)
                            {
                                // Every other extraction failure, IO errors included, is caught
                                // here rather than by the specific outer catches. It surfaces as
                                // code 36209, and its canceled report carries no error info.
                                ALogger.LogError(ex.ToString());

                                statusReport.Report(new DownloadStatusReport()
                                {
                                    DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                                });

                                throw CRSException.Create((int)Errors.HANDLEASYNC_EXTRACT_GENERAL_EXCEPTION, ex);
                            }
                        }
                        else if (isExecutableFile(update.FileName))
                        {
                            ALogger.LogInformation("HandleAsync :: " + update.FileName + " is an executable file ");
                            statusReport.Report(new DownloadStatusReport()
                            {
                                Report = Resource.INSTALLING_SW_UPDATE,
                                DownloadStatus = CRSDownloadStatus.DOWNLOAD_PROCESSING
                            });

                            // Installers run from the release subfolder of the download folder and
                            // are awaited before the next file. Their exceptions are not caught
                            // here and fall through to the outer catches.
                            executableFile = this.FileSystemService.CombinePaths(this._deviceHelperFunctions.GetDownloadFolderPath(), databaseRelease, update.FileName);

                            ALogger.LogInformation("HandleAsync :: " + update.FileName + " Start installation");
                            await _installSoftwareUpdatesBusinessService.ExecuteAsync(executableFile);
                        }


                        // Otherwise just copy the file from source to destination
                        else
                        {
                            statusReport.Report(new DownloadStatusReport()
                            {
                                Report = Resource.COPYING_DATA,
                                DownloadStatus = CRSDownloadStatus.DOWNLOAD_PROCESSING
                            });


                            // Unlike the source, the destination has no release subfolder.
                            // data.csv from <download folder>/2023-01 lands directly in the data
                            // folder and replaces any file of that name.
                            sourceFile = this.FileSystemService.CombinePaths(this._deviceHelperFunctions.GetDownloadFolderPath(), databaseRelease, update.FileName);
                            destinationFile = this.FileSystemService.CombinePaths(this._deviceHelperFunctions.GetDataFolderPath(), update.FileName);

                            ALogger.LogInformation($"{nameof(HandleAsync)} :: Start copy {update.FileName} to {destinationFile}");

                            // If the source file or the data folder is missing, the copy is
                            // skipped without an error or a report, and the loop moves on.
                            if (this.FileSystemService.FileExists(sourceFile) && this.FileSystemService.DirectoryExists(this._deviceHelperFunctions.GetDataFolderPath()))
                            {
                                this.FileSystemService.CopyFile(sourceFile, destinationFile, overwrite: true);
                            }
                        }
                    }

                    // The successor is called once, with the same arguments, after the whole loop.
                    // Because the call sits inside this try, the successor's exceptions go through
                    // the catches below, and non-CRS ones are wrapped with this class's codes.
                    if (Successor != null)
                    {
                        await Successor.HandleAsync(updates, databaseRelease, cancellationTokenSource, statusReport);
                    }
                }
                catch (TaskCanceledException ex)
                {
                    // A TaskCanceledException is logged and rethrown as it is, without a canceled
                    // report. Other OperationCanceledException types don't match here and end up
                    // wrapped as 36201 by the last catch.
                    ALogger.LogError(ex.Message);
                    throw;
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Each catch from here reports the run as canceled and wraps the exception
                    // with its own code. The compiler requires the IOException subclasses to come
                    // before IOException itself, so keep that order when adding catches.
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_UNAUTHORISED_EXCEPTION, ex);
                }
                catch (ArgumentException ex)
                {
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_ARGUMENT_EXCEPTION, ex);
                }
                catch (PathTooLongException ex)
                {
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_PATHTOOLONG_EXCEPTION, ex);
                }
                catch (DirectoryNotFoundException ex)
                {
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_DIRNOTFOUND_EXCEPTION, ex);
                }
                catch (FileNotFoundException ex)
                {
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_FILENOTFOUND_EXCEPTION, ex);
                }
                catch (IOException ex)
                {
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_IO_EXCEPTION, ex);
                }
                catch (NotSupportedException ex)
                {
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_NOTSUPPORTED_EXCEPTION, ex);
                }
                catch (CRSException)
                {
                    // A CRSException from extraction, the installer or a later link is rethrown
                    // untouched so its code survives. This catch must stay ahead of the general
                    // catch.
                    throw;
                }
                catch (Exception ex)
                {
                    statusReport.Report(new DownloadStatusReport()
                    {
                        DownloadStatus = CRSDownloadStatus.DOWNLOAD_CANCELED,
                    });

                    throw CRSException.Create((int)Errors.HANDLEASYNC_GENERAL_EXCEPTION, ex);
                }
            }
        }

        /// <summary>
        /// Check to see if file extension is in list of compressed file types.
        /// </summary>
        /// <param name="file">String containing filename.</param>
        /// <returns> Returns true if file extension is in list; returns false otherwise.</returns>
        private bool isCompressedFile(string file)
        {
            ALogger.LogTrace("Executing InstallDownloadDataHandler::isCompressedFile");
            ALogger.LogInformation("Check if the file is a compressed file");

            // A name with no extension returns false here, which sends the file on to the next
            // check.
            string extension = this.FileSystemService.GetFileInfo(file).Extension;
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }

            ALogger.LogInformation($"Extension of file is: " + extension);
            bool isCompressedFile = this._compressedFileTypes.Contains(extension);
            ALogger.LogInformation($"Is file a compressed file type: {isCompressedFile}");
            return isCompressedFile;
        }

        /// <summary>
        /// Check to see if file extension is in list of executable file types.
        /// </summary>
        /// <param name="file">String containing filename.</param>
        /// <returns> Returns true if file extension is in list; returns false otherwise.</returns>
        private bool isExecutableFile(string file)
        {
            ALogger.LogTrace("Executing InstallDownloadDataHandler::isExecutableFile");
            ALogger.LogInformation("Check if the file is a executable file");

            // This is the same test as isCompressedFile, run against the executable list. An empty
            // extension returns false, so such a file ends up in the copy branch.
            string extension = this.FileSystemService.GetFileInfo(file).Extension;
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }

            ALogger.LogInformation($"Extension of file is: " + extension);
            bool isExecutableFile = this._executableFileTypes.Contains(extension);
            ALogger.LogInformation($"Is file a executable file type: {isExecutableFile}");
            return isExecutableFile;
        }

        /// <summary>
        /// This enum is used to set the CRS error codes of the InstallDownloadDataHandler class. The error values must be in the range of 36201 and 36300.
        /// </summary>
        private enum Errors
        {
            /// <summary>
            /// Members count up by one from here, so the codes run from 36201 to 36210: 36203 is
            /// IO, 36209 is extraction and 36210 is null updates. Inserting a member shifts every
            /// code after it, so new members belong at the end.
            /// </summary>
            HANDLEASYNC_GENERAL_EXCEPTION = 36201,
            HANDLEASYNC_NOTSUPPORTED_EXCEPTION,
            HANDLEASYNC_IO_EXCEPTION,
            HANDLEASYNC_FILENOTFOUND_EXCEPTION,
            HANDLEASYNC_DIRNOTFOUND_EXCEPTION,
            HANDLEASYNC_PATHTOOLONG_EXCEPTION,
            HANDLEASYNC_ARGUMENT_EXCEPTION,
            HANDLEASYNC_UNAUTHORISED_EXCEPTION,
            HANDLEASYNC_EXTRACT_GENERAL_EXCEPTION,
            HANDLEASYNC_UPDATES_NULL_ARG,
        }
    }
}
