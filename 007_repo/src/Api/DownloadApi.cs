/*
 * Fetches JSON configuration from an update server, checks it against the running app or database
 * version, and downloads files either into memory or resumably to disk, all through one injected
 * IHttpClient. The public interface methods are thin wrappers over private helpers: getAsync and
 * postAsync read a response body as a string and deserialize it with Json.NET, while the download
 * helpers stream the body in 32 KB chunks and report progress as a fraction from 0 to 1. Helpers
 * that see a non-success status throw the typed DownloadException built by createException, except
 * getSize, which returns 0 instead. The client's byte range, set through SetRange, persists
 * between calls, so the resumable downloads set it before each transfer request.
 */
using com.fennozo.DrasaZo.Api.Exceptions;
using com.fennozo.DrasaZo.Api.Responses;
using com.fennozo.DrasaZo.Http;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using HtmlAgilityPack;
using NLog;
using com.fennozo.DrasaZo.Models;
using com.fennozo.DrasaZo.Extensions;

namespace com.fennozo.DrasaZo.Api
{
    /// <summary>
    /// Takes ownership of the injected client, which Dispose releases; apart from the logger and
    /// the disposed flag it keeps no state of its own.
    /// </summary>
    internal class DownloadApi: IDisposable, IDataApi, IDbApi, ISoftwareApi
    {
        protected NLog.ILogger logger = LogManager.GetCurrentClassLogger();

        private readonly IHttpClient _httpClient;
        /// <summary>
        /// Set by the first Dispose call so that later calls do nothing.
        /// </summary>
        private bool disposedValue;

        public DownloadApi(IHttpClient httpClient)
        {
            // A null client is rejected here, so every later use can rely on _httpClient being
            // set.
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        /// <summary>
        /// Dispose pattern without a finalizer: disposing is true only when called from Dispose(),
        /// and the client is released on the first call only.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _httpClient?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }


        #region internal
        /// <summary>
        /// GETs url, reads the body as a string and deserializes it as T. A blank url throws
        /// ArgumentNullException, a non-success status throws the createException result, and a
        /// blank body throws InvalidOperationException, so deserialization only runs on a non-empty
        /// body; a body of the JSON literal null still yields null.
        /// </summary>
        private async Task<T> getAsync<T>(string url, CancellationToken cancellationToken)
        {
            var data = string.Empty;

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            logger.Info("Get data from: " + url);

            data = await getAsyncInternal(url, cancellationToken).ConfigureAwait(false);
 
            if (string.IsNullOrWhiteSpace(data))
            {
                // No content
                logger.Error("Empty response received from server.");
                throw new InvalidOperationException("Empty response received from server.");
            }

            return JsonConvert.DeserializeObject<T>(data);
        }

        /// <summary>
        /// Sends value and discards the response body; it fails only on a blank url, a null value
        /// or a non-success status.
        /// </summary>
        private async Task postAsync(string url, object value, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            logger.Info("Post data to: " + url);

            await postAsyncInternal(url, value, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// POST counterpart of getAsync with the same empty-body rule; value is not checked here
        /// and goes straight to the client.
        /// </summary>
        private async Task<T> postAsync<T>(string url, object value, CancellationToken cancellationToken)
        {
            var data = string.Empty;

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            logger.Info("Post data to: " + url);

            data = await postAsyncInternal(url, value, cancellationToken).ConfigureAwait(false);
            
            if (string.IsNullOrWhiteSpace(data))
            {
                // No content
                logger.Error("Empty response received from server.");
                throw new InvalidOperationException("Empty response received from server.");
            }

            return JsonConvert.DeserializeObject<T>(data);
        }


        /// <summary>
        /// Shared GET step. The response is disposed when the using block ends, so the body is read
        /// into a string inside it; on a failure status createException reads the body instead and
        /// its exception is thrown.
        /// </summary>
        private async Task<string> getAsyncInternal(string url, CancellationToken cancellationToken)
        {
            var data = string.Empty;

            using (var response = await _httpClient.DownloadDataAsync(url, cancellationToken))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await createException(response).ConfigureAwait(false);
                }

                data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            return data;
        }

        /// <summary>
        /// POST counterpart of getAsyncInternal, with the same status handling and disposal.
        /// </summary>
        private async Task<string> postAsyncInternal(string url, object value, CancellationToken cancellationToken)
        {
            var data = string.Empty;

            using (var response = await _httpClient.PostAsync(url, value, cancellationToken))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await createException(response).ConfigureAwait(false);
                }

                data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            return data;
        }

        /// <summary>
        /// Returns the Content-Length of a GET on url, or 0 when the status is not successful or
        /// the header is missing; it never throws on an HTTP error status, so 0 stands for any of
        /// these cases.
        /// </summary>
        private async Task<long> getSize(string url, CancellationToken cancellationToken)
        {
            var fileSize = 0L;
            var headResponse = await _httpClient.DownloadDataAsync(url, cancellationToken).ConfigureAwait(false);

            try
            {
                if (headResponse.IsSuccessStatusCode)
                {
                    fileSize = headResponse.Content.Headers.ContentLength != null ? (long)headResponse.Content.Headers.ContentLength : 0;
                }
            }
            finally
            {
                // Disposed in finally so the response is released even if reading the header
                // throws.
                if (headResponse != null)
                {
                    headResponse.Dispose();
                }
            }

            return fileSize;
        }
        
        /// <summary>
        /// Reads the whole body into memory and returns it as one array, reporting progress after
        /// every read, including the final zero-byte read that ends the loop. Progress is reported
        /// on every pass without a null check, so a progress object must be passed.
        /// </summary>
        private async Task<byte[]> getDownloadBytes(string url, CancellationToken cancellationToken, IProgress<double> progress)
        {
            // 32 KB read buffer reused on each pass.
            var data = new byte[32768];
            var bytesDownloaded = 0;

            byte[] downdloadBytes = null;
            int bytesRead = 0;

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            using (var response = await _httpClient.DownloadDataAsync(url, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await createException(response).ConfigureAwait(false);
                }

                using (MemoryStream localStream = new MemoryStream())
                {
                    // Open the streams
                    using (Stream remoteStream = await response.Content.ReadAsStreamAsync())
                    {
                        var contentLength = response.Content.Headers.ContentLength;

                        do
                        {
                            bytesRead = await remoteStream.ReadAsync(data, 0, data.Length).ConfigureAwait(false);
                            await localStream.WriteAsync(data, 0, bytesRead).ConfigureAwait(false);

                            bytesDownloaded += bytesRead;

                            // Fraction of the advertised length, e.g. 65536 of 131072 bytes gives
                            // 0.5; without a Content-Length header every report is 0.
                            double percentage = contentLength.HasValue ? (double)bytesDownloaded / (double)contentLength.Value : 0;

                            progress.Report(percentage);
                        }
                        while (bytesRead > 0);

                        await localStream.FlushAsync().ConfigureAwait(false);
                    }

                    // ToArray copies the buffered bytes, so the returned array stays valid after
                    // the memory stream is disposed.
                    downdloadBytes = localStream.ToArray();
                }
            }

            return downdloadBytes;
        }

        /// <summary>
        /// Downloads url into outputDirectory under the url's last path segment, resuming when a
        /// partial file exists. The existing length is compared with the server's Content-Length:
        /// equal means done (progress 1, no transfer); otherwise the client range runs from the
        /// existing length to the full length and the file is reopened at that offset. When the
        /// server gives no length, range and offset fall back to 0 and the file is rewritten from
        /// the start.
        /// </summary>
        private async Task downloadFile(string url, string outputDirectory, CancellationToken cancellationToken, IProgress<double> progress)
        {
            var data = string.Empty;
            var fullOutputPath = string.Empty;

            var fromRange = 0L;
            long? toRange = 0L;
            FileMode mode = FileMode.Create;
            var loaded = 0;

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }
            if (string.IsNullOrWhiteSpace(outputDirectory))
            {
                throw new ArgumentNullException(nameof(outputDirectory));
            }

            fullOutputPath = createOutputFilePath(url, outputDirectory);

            //Existing file?
            if (File.Exists(fullOutputPath))
            {
                var fileInfo = new FileInfo(fullOutputPath);

                fromRange = fileInfo.Length;

                // Full length from the server's Content-Length header, or null without it.
                // Example: a 40000-byte file against 40000 is complete; against 100000 the range
                // becomes 40000 to 100000 and writing resumes at offset 40000.
                toRange = await getContentLength(url, cancellationToken).ConfigureAwait(false);

                //Completed
                if (toRange.HasValue && fromRange == toRange.Value)
                {
                    progress.Report(1);
                    return;
                }

                if (toRange.HasValue)
                {
                    _httpClient.SetRange(fromRange, toRange.Value);
                }
                else
                {
                    // With no known total no range can be formed, so the transfer restarts at byte
                    // 0.
                    _httpClient.SetRange(0, 0);
                    fromRange = 0;
                }

                // Open keeps the existing bytes so writing after the seek extends the file, while
                // Create truncates it; an existing empty file therefore gets Create.
                mode = fromRange > 0 ? FileMode.Open : FileMode.Create;
                // An existing file longer than int.MaxValue bytes makes Convert.ToInt32 throw
                // OverflowException here.
                loaded = Convert.ToInt32(fromRange);
            } else
            {
                // Fresh download: the range is reset to 0,0 and the file is created from scratch.
                _httpClient.SetRange(0, 0);

                mode = FileMode.Create;
                loaded = 0;
            }

            // The range set above must already be in place, because downloadFileInternal issues
            // the transfer request with whatever range the client currently holds.
            await downloadFileInternal(url, fullOutputPath, cancellationToken, progress, mode, loaded);
        }

        /// <summary>
        /// Resumable download driven by an UpdateFile. The expected size is updateFile.Size or,
        /// when that is null or 0, a Content-Length probe whose value is written back into
        /// updateFile.Size, so the caller's object changes. An existing file whose length equals
        /// that size is reported complete with no transfer; any other existing file is reopened and
        /// resumed from its current length.
        /// </summary>
        private async Task downloadFile(UpdateFile updateFile, string outputDirectory, CancellationToken cancellationToken, IProgress<double> progress)
        {
            var data = string.Empty;
            var fullOutputPath = string.Empty;

            var fromRange = 0L;
            var toRange = 0L;
            FileInfo existingFileInfo = null;
            FileMode mode = FileMode.Create;
            var loaded = 0L;

            if (string.IsNullOrWhiteSpace(updateFile.Url))
            {
                // The reported name refers to updateFile.Url; the public wrapper has already
                // rejected a null updateFile.
                throw new ArgumentNullException("url");
            }
            if (string.IsNullOrWhiteSpace(outputDirectory))
            {
                throw new ArgumentNullException(nameof(outputDirectory));
            }

            // Reset before the length probe below, so the probe and any fresh download run with
            // the 0,0 range rather than one left on the shared client by an earlier call.
            _httpClient.SetRange(0, 0);

            if (updateFile.Size == null || updateFile.Size == 0)
            {
                var contentLength = await getContentLength(updateFile.Url, cancellationToken).ConfigureAwait(false);
                // A missing or zero length leaves Size as it was.
                if (contentLength.HasValue && contentLength.Value >0)
                {
                    updateFile.Size = Convert.ToUInt64(contentLength.Value);
                }
            }

            fullOutputPath = createOutputFilePath(updateFile.Url, outputDirectory);

            //Existing file?
            if (File.Exists(fullOutputPath))
            {
                existingFileInfo = new FileInfo(fullOutputPath);

                fromRange = existingFileInfo.Length;
                // If Size is still null, Convert.ToInt64 yields 0. Example: an existing 2048-byte
                // file with Size 2048 is reported complete; with Size 8192 the range becomes 2048
                // to 8192 and writing resumes at offset 2048.
                toRange = Convert.ToInt64(updateFile.Size);

                //Completed
                if (fromRange == toRange)
                {
                    progress.Report(1);
                    return;
                }

                _httpClient.SetRange(fromRange, toRange);

                // Unlike the url overload, Open is used even for an existing empty file, which
                // resumes at offset 0.
                mode = FileMode.Open;
                loaded = Convert.ToInt64(existingFileInfo.Length);
            }
            else
            {
                _httpClient.SetRange(0, 0);

                mode = FileMode.Create;
                loaded = 0;
            }

            await downloadFileInternal(updateFile.Url, fullOutputPath, cancellationToken, progress, mode, loaded);
        }

        /// <summary>
        /// Download file resumable
        /// </summary>
        private async Task downloadFileInternal(string url, string fullOutputPath, CancellationToken cancellationToken, IProgress<double> progress, FileMode fileMode, long positionInFile)
        {
            // Transfer step shared by both downloadFile overloads: GETs url with the client's
            // current range, opens the file with the given mode, seeks to positionInFile and
            // writes the body from there. A positive Content-Length is treated as the bytes still
            // to come, so progress is (positionInFile + bytes written) / (positionInFile +
            // Content-Length); without it the body is copied in one call and no progress is
            // reported, not even on completion.
            byte[] data = new byte[32768];
            long bytesDownloaded = 0;
            int bytesRead = 0;

            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }
            if (string.IsNullOrWhiteSpace(fullOutputPath))
            {
                throw new ArgumentNullException(nameof(fullOutputPath));
            }

            using (var response = await _httpClient.DownloadDataAsync(url, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await createException(response).ConfigureAwait(false);
                }

                // Open requires the file to exist and keeps its bytes, Create replaces it; the
                // callers pair Open with the existing length and Create with offset 0.
                using (FileStream localStream = new FileStream(fullOutputPath, fileMode, FileAccess.Write))
                {
                    //Jump to position in file
                    localStream.Seek(positionInFile, SeekOrigin.Begin);

                    // Open the streams
                    using (Stream remoteStream = await response.Content.ReadAsStreamAsync())
                    {
                        var contentLength = response.Content.Headers.ContentLength;
                        if (contentLength.HasValue && contentLength.Value > 0)
                        {
                            bytesDownloaded = positionInFile;
                            // Example: resuming at 40000 with Content-Length 60000 starts at 0.4;
                            // after one full 32768-byte read it reports 72768 / 100000 = 0.72768,
                            // and the last pass reports 1.
                            double fileProgress = (double)bytesDownloaded / (double)(contentLength.Value + positionInFile);

                            do
                            {
                                // The token reaches every read and write, so cancellation stops
                                // the loop and keeps the bytes already written as the next resume
                                // point.
                                bytesRead = await remoteStream.ReadAsync(data, 0, data.Length, cancellationToken).ConfigureAwait(false);
                                await localStream.WriteAsync(data, 0, bytesRead, cancellationToken).ConfigureAwait(false);

                                // Flushing each chunk keeps the file length on disk in step with
                                // the bytes received, and that length is what the next resume
                                // reads back.
                                await localStream.FlushAsync().ConfigureAwait(false);

                                bytesDownloaded += bytesRead;

                                fileProgress = (double)bytesDownloaded / (double)(contentLength.Value + positionInFile);
                                progress.Report(fileProgress);
                            }
                            while (bytesRead > 0);
                        }
                        else
                        {
                            // Copies with the same buffer size as the chunked loop.
                            await remoteStream.CopyToAsync(localStream, data.Length, cancellationToken).ConfigureAwait(false);
                            await localStream.FlushAsync().ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Target path is the last segment of url joined to the directory, e.g.
        /// "CRSUpdates/x/update_list_5.xml" with "data" gives update_list_5.xml inside data, using
        /// the platform's separator.
        /// </summary>
        private string createOutputFilePath(string url, string outputDirectory)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }
            if (string.IsNullOrWhiteSpace(outputDirectory))
            {
                throw new ArgumentNullException(nameof(outputDirectory));
            }

            //Create filename
            var fileName = Path.GetFileName(url);
            return Path.Combine(outputDirectory, fileName);
        }

        /// <summary>
        /// Turns a failed response into the exception the callers throw. The message comes from the
        /// body: for application/json, the Error field of an ErrorResponse read through the
        /// ReadAsync extension; otherwise the text of the first h2 element when parsed as HTML;
        /// with neither, a generic message. Status 400, 416 and 500 map to their subclasses, 404
        /// always gets a fixed message, and any other status yields a base DownloadException with
        /// the code and generic message. Every result carries the request URL and the raw body.
        /// </summary>
        private async Task<Exception> createException(HttpResponseMessage httpResponseMessage)
        {
            var requestUrl = string.Empty;
            var content = string.Empty;
            var errorMesagge = string.Empty;
            ErrorResponse errorResponse = null;

            if (httpResponseMessage == null)
            {
                throw new ArgumentNullException(nameof(httpResponseMessage));
            }

            var statusCode = (int)httpResponseMessage.StatusCode;
            requestUrl = httpResponseMessage.RequestMessage.RequestUri.ToString();
            // The raw body is read first so it can be stored as ResponseContent and given to the
            // HTML parser.
            content = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Only MediaType is compared, so a header such as application/json; charset=utf-8
            // still matches.
            if (httpResponseMessage.Content.Headers.ContentType?.MediaType == "application/json")
            {
                errorResponse = await httpResponseMessage.Content.ReadAsync<ErrorResponse>().ConfigureAwait(false);
            }
            else
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(content);
                // get first <h2> from first document with this tag
                var node = doc.DocumentNode.Descendants("h2").FirstOrDefault();
                if (node != null)
                {
                    // create a ValidationError  
                    errorResponse = new ErrorResponse
                    {
                        Error = node.InnerText
                    };

                }
            }

            errorMesagge = !string.IsNullOrWhiteSpace(errorResponse?.Error) ? errorResponse.Error : "An error has occurred on the server.";
        
            switch (statusCode)
            {
                case 400:
                    // No status code is passed, so each subclass keeps the code its own
                    // constructor set.
                    return DownloadException.CreateException<DownloadBadRequestException>(errorMesagge, requestUrl, content);
                case 404:
                    return DownloadException.CreateException<DownloadResourceNotFoundException>($"The server can't find the requested resource", requestUrl, content);
                case 416:
                    return DownloadException.CreateException<DownloadRangeNotSatisfiableException>(errorMesagge, requestUrl, content);
                case 500:
                    return DownloadException.CreateException<DownloadServerErrorException>(errorMesagge, requestUrl, content);
                default:
                    return new DownloadException("An error has occurred on the server.")
                    {
                        RequestUrl = requestUrl,
                        ResponseContent = content,
                        HttpStatusCode = statusCode
                    };
            }
        }

        /// <summary>
        /// Probes url with a GET and returns its Content-Length header, or null when the server
        /// sends none; an error status throws the createException result.
        /// </summary>
        private async Task<long?> getContentLength(string url, CancellationToken cancellationToken)
        {
            using (var response = await _httpClient.DownloadDataAsync(url, cancellationToken))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await createException(response);
                }

                return response.Content.Headers.ContentLength;
            }
        }

        #endregion

        //interface implementations
        #region IDataApi

        public async Task<byte[]> DownloadDataAsync(string url, CancellationToken cancellationToken, IProgress<double> progress)
        {
            // In-memory download; see getDownloadBytes for the progress rules.
            return await getDownloadBytes(url, cancellationToken, progress).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns 0 rather than throwing on an error status.
        /// </summary>
        public async Task<long> GetSizeAsync(string url, CancellationToken cancellationToken)
        {
            return await getSize(url, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Resumable file download keyed only by url; the resume rules are in the url overload of
        /// downloadFile.
        /// </summary>
        public async Task DownloadDataAsync(string url, string outputDirectory, CancellationToken cancellationToken, IProgress<double> progress)
        {
            await downloadFile(url, outputDirectory, cancellationToken, progress);
        }


        /// <summary>
        /// Only Url is used; Size is not consulted and the whole body is held in memory.
        /// </summary>
        public async Task<byte[]> DownloadDataAsync(UpdateFile fileToDownload, CancellationToken cancellation, IProgress<double> progress)
        {
            if (fileToDownload == null)
            {
                throw new ArgumentNullException("downloadFile");
            }

            return await getDownloadBytes(fileToDownload.Url, cancellation, progress);
        }

        /// <summary>
        /// May fill in fileToDownload.Size from the server before the transfer starts.
        /// </summary>
        public async Task DownloadDataAsync(UpdateFile fileToDownload, string outputDirectory, CancellationToken cancellation, IProgress<double> progress)
        {
            if (fileToDownload == null)
            {
                throw new ArgumentNullException("fileToDownload");
            }

            await downloadFile(fileToDownload, outputDirectory, cancellation, progress);
        }

        #endregion

        #region IDBApi
        /// <summary>
        /// Loads dataConfig.json for dataConfigPath and compares its LatestDatabase with
        /// currentDatabaseVersion by exact string equality. On any difference the result names that
        /// database's files, e.g. LatestDatabase "12" yields crs_selection_12.zip and
        /// update_list_12.xml, plus the release file name and size from the config; each Url is
        /// just the file name. FinalUpdate is copied in both cases.
        /// </summary>
        public async Task<IDatabaseUpdateCheckResult> CheckAvailableDatabaseUpdates(string currentDatabaseVersion, string dataConfigPath, CancellationToken cancellationToken)
        {
            logger.Info("Check for available database updates");
            IDatabaseUpdateCheckResult updateCheckResult = null;
            IDataConfig dbDataConfig = null;

            dbDataConfig = await RetrieveDatabaseConfigFile(dataConfigPath, cancellationToken).ConfigureAwait(false);

            updateCheckResult = new DatabaseUpdateCheckResult();

            updateCheckResult.FinalUpdate = dbDataConfig.FinalUpdate;

            if (dbDataConfig.LatestDatabase != currentDatabaseVersion)
            {
                updateCheckResult.DataReleaseVersion = dbDataConfig.DataRelease;
                updateCheckResult.DBVersion = dbDataConfig.LatestDatabase;
                updateCheckResult.FirstUpdateVersion = dbDataConfig.FirstUpdate;

                updateCheckResult.UpdateAvailable = true;

                string filename = "crs_selection_" + dbDataConfig.LatestDatabase + ".zip";
                DatabaseSelectionFile databaseSelectionFile = new DatabaseSelectionFile
                {
                    FileName = filename,
                    Name = "crs_selection.sqlite",
                    Url = filename ?? ""
                };
                updateCheckResult.DatabaseSelectionFile = databaseSelectionFile;

                string infofilename = "update_list_" + dbDataConfig.LatestDatabase + ".xml";
                DatabaseInfoFile databaseInfoFile = new DatabaseInfoFile
                {
                    FileName = infofilename,
                    Name = infofilename,
                    Url = infofilename ?? ""
                };
                updateCheckResult.DatabaseInfoFile = databaseInfoFile;

                //InitialData
                InitialDataFile initialDataFile = new InitialDataFile
                {
                    FileName = dbDataConfig.ReleaseFileName,
                    Name = dbDataConfig.ReleaseFileName,
                    Size = dbDataConfig.ReleaseFileSize,
                    Url = dbDataConfig.ReleaseFileName ?? ""
                };
                updateCheckResult.InitialDataFile = initialDataFile;

            } else
            {
                // Versions match, so an update is offered only when the config marks a final
                // update, and the file entries stay unset.
                if (dbDataConfig.FinalUpdate)
                {
                    updateCheckResult.UpdateAvailable = true;
                }
                else
                {
                    updateCheckResult.UpdateAvailable = false;
                }
            }

            return updateCheckResult;
        }

        /// <summary>
        /// Requests CRSUpdates/{dataConfigPath}/dataConfig.json as a relative URL and deserializes
        /// it as DbDataConfig; a null or empty path throws first.
        /// </summary>
        public async Task<IDataConfig> RetrieveDatabaseConfigFile(string dataConfigPath, CancellationToken cancellationToken)
        {
            logger.Info("Retrieve database config-file with configpath: " + dataConfigPath);
            if (String.IsNullOrEmpty(dataConfigPath))
            {
                throw new ArgumentNullException(nameof(dataConfigPath));
            }
            return await getAsync<DbDataConfig>($"CRSUpdates/{dataConfigPath}/dataConfig.json", cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region ISoftwareApi
        /// <summary>
        /// Retrieves app-configfile from server and checks, if updates are available.
        /// 
        /// AppConfigPath-Parameter describes the relative path to the app-configfile.
        /// </summary>
        public async Task<IAppUpdateCheckResult> CheckAvailableAppUpdateAsync(string appConfigPath, int appConfigType, string systemVersion, CancellationToken cancellationToken)
        {
            // Splits appConfigPath at its last slash into a lower-cased prefix and the current app
            // version, e.g. "Prod/2.1.0" gives "prod" and "2.1.0". It then loads the app config
            // for the whole path and reports an update when systemVersion is at least the config's
            // MinOS and the config's Version string differs. The result is null when the path has
            // no slash after its first character or ends in a slash.
            logger.Info("Check for available app update");
            if (string.IsNullOrWhiteSpace(appConfigPath))
            {
                throw new ArgumentNullException(nameof(appConfigPath));
            }
            if (string.IsNullOrWhiteSpace(systemVersion))
            {
                throw new ArgumentNullException(nameof(systemVersion));
            }
            // Example: "9" becomes "9.0" and then parses as Version 9.0; only one-character values
            // are padded.
            if (systemVersion.Length == 1)
            {
                systemVersion += ".0";  //System.Version needs at least major and minor - added .0
            }

            IAppUpdateCheckResult appUpdateCheckResult = null;
            IAppConfig appConfig = null;
            Version minOS = null;

            string currentAppVersion = string.Empty;
            string productionType = string.Empty;
            // No slash gives -1 and a leading-only slash gives 0; both skip the check and return
            // null.
            var lastIndexOfgeneralPath = appConfigPath.Trim().LastIndexOf("/");
            if (lastIndexOfgeneralPath > 0)
            {
                //Split AppConfigPath into parameters
                productionType = appConfigPath.Trim().Substring(0, lastIndexOfgeneralPath).ToLower();
                currentAppVersion = appConfigPath.Trim().Substring(lastIndexOfgeneralPath + 1, appConfigPath.Trim().Length - (lastIndexOfgeneralPath + 1));
                if (!string.IsNullOrWhiteSpace(currentAppVersion))
                {
                    // The full path, not the split prefix, locates the config file.
                    appConfig = await RetrieveAppConfigAsync(appConfigPath, appConfigType, cancellationToken);

                    appUpdateCheckResult = new AppUpdateCheckResult();
                    // A null config leaves a result with UpdateAvailable false and no version.
                    if (appConfig != null)
                    {
                        appUpdateCheckResult.AppUpdateVersion = appConfig.Version;
                        appUpdateCheckResult.DownloadInfoUrl = string.IsNullOrWhiteSpace(appConfig.Source) ? "https://www.fennozo.com" : appConfig.Source;

                        // minOS formatting
                        var systemMinorVersion = new Version(systemVersion);
                        // Both strings go through System.Version, e.g. system "14.2" against MinOS
                        // "13.0" compares greater, so the check proceeds; a null or malformed
                        // value throws here rather than yielding false.
                        minOS = new Version(appConfig.MinOS);

                        //Compare minOS with mobile OS
                        if (systemMinorVersion.CompareTo(minOS) >= 0)
                        {
                            //System version is greater than or equal to minOS 
                            //Compare appconfig version with current appversion
                            if (appConfig.Version != currentAppVersion)
                            {
                                // Plain string inequality, so any different version string, older
                                // or newer, counts as an update.
                                appUpdateCheckResult.UpdateAvailable = true;
                            }
                        }
                    }
                }
            }

            return appUpdateCheckResult;
        }

        public async Task<IAppConfig> RetrieveAppConfigAsync(string appConfigPath, int appConfigType, CancellationToken cancellationToken)
        {
            logger.Info("Retrieve app config-file with configpath: " + appConfigPath);
            string appConfigName = string.Empty;
            if (String.IsNullOrEmpty(appConfigPath))
            {
                throw new ArgumentNullException(nameof(appConfigPath));
            }
            // appConfigType picks the file name: 1 and 2 select their own files, and 0 or any
            // other value falls back to appConfig.json.
            switch (appConfigType)
            {
                case 1:
                    appConfigName = "appConfigASS.json";
                    break;
                case 2:
                    appConfigName = "appConfigAGA.json";
                    break;
                default:    //0
                    appConfigName = "appConfig.json";
                    break;
            }
            return await getAsync<AppConfig>($"CRSUpdates/{appConfigPath}/{appConfigName}", cancellationToken).ConfigureAwait(false);
        }
        #endregion

    }
}
