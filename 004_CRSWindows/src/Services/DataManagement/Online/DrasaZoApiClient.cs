/*
 * Downloads one update file over HTTP into a local folder and resumes a partial file when one is
 * already on disk. DownloadToFileAsync builds the request URI from a configured storage address, a
 * fixed bucket name and the file's Url, and createOutputFilePath derives the local path from the
 * same Url. It then either creates a fresh file or sends a Range request starting at the existing
 * file's length and appends to that file. The body is copied in chunks on a thread-pool task, and
 * the fraction received is reported into the UpdateFile's FileProgress. Failures are rethrown as
 * CRSException values carrying codes from the private Errors enum.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services.DataManagement.Contracts;
using com.fennozo.CRS.Windows.Services.DataManagement.Online.Models;
using com.fennozo.CRS.Windows.Services.FileSystem;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace com.fennozo.CRS.Windows.Services.DataManagement.Online;

/// <summary>
/// Fennozo DownloadAPI Client service.
/// </summary>
public class DrasaZoApiClient : IDownloadApiClient
{
    #region Private Readonly Fields
  /// <summary>
  /// Size of the byte buffer for each read from the response stream; one progress report and one
  /// flush happen per filled chunk.
  /// </summary>
  private const int BUFFER_SIZE = 4095;

  private readonly ILogger<DrasaZoApiClient> _logger;

  private readonly ICRSPreferenceService _preferenceService;

  private readonly IFileSystemService _fileSystemService;
  private readonly IConfiguration _configuration;
  private readonly IHttpClientFactory _httpClientFactory;
  #endregion Private Readonly Fields

  #region Private Fields
  /// <summary>
  /// Preferences loaded once by initialise when the instance is built; later changes made through
  /// the preference service are not re-read here.
  /// </summary>
  private CRSPreferences _preference;
  #endregion Private Fields

  #region Constructor
  /// <summary>
  /// Every dependency is null-checked, so a misconfigured container fails at construction rather
  /// than on the first download.
  /// </summary>
  public DrasaZoApiClient(
        ILogger<DrasaZoApiClient> logger,
        ICRSPreferenceService preferenceService,
        IFileSystemService fileSystemService,
        IConfiguration configuration,
        IHttpClientFactory httpClientFactory,
        IOptions<KeyVaultSecretNames> keyVaultSecretNames)
  {
    _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

    _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));

    _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));

    _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));

    // Only the options wrapper and its Value are checked here; a null Value is reported under the
    // options parameter's name.
    if (keyVaultSecretNames?.Value is null)
    {
      throw new ArgumentNullException(nameof(keyVaultSecretNames));
    }

    // Runs last, after all fields are assigned, because it uses both the logger and the preference
    // service.
    initialise();
  }
  #endregion Constructor

  #region Base Members
  private void initialise()
  {
    _logger.LogTrace("Executing DrasaZoApiClient::initialise");
    _logger.LogInformation("Initialise DrasaZoApiClient");

    _preference = _preferenceService.Load();
    _logger.LogInformation("New instance initialised");
  }
    #endregion Base Members

    #region DrasaZoApiClient Members
    /// <summary>
    /// On return the file either was already complete or has been fully written; cancellation
    /// surfaces as TaskCanceledException, and every other failure surfaces as a CRSException.
    /// </summary>
    public async Task DownloadToFileAsync(ProcessDownloadModel processDownloadModel)
  {
    if (processDownloadModel == null)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_PROCESSDOWNLOADMODEL_NULL_ARG, new ArgumentNullException(nameof(processDownloadModel)));
    }

    _logger.LogInformation($"DownloadToFileAsync :: {processDownloadModel.UpdateFile.FileName} Start");
    // These locals are captured by the DownloadThread local function, so the resume branch must
    // set them before the task starts.
    string fullOutputPath = string.Empty;
    long from = 0;
    long? to = 0;
    FileMode fileMode = FileMode.Create;
    long positionInFile = 0;
    long bytesDownloaded = 0;

    var updateFile = processDownloadModel.UpdateFile;
    var outputDirectory = processDownloadModel.OutputFolder;
    var cts = processDownloadModel.CancellationTokenSource;

    // Progress<double> posts each report to the synchronization context captured here, so
    // FileProgress is set on the caller's context (such as the UI thread) rather than on the
    // download thread.
    IProgress<double> progress = new Progress<double>(
            p => updateFile.FileProgress = p);

    try
    {
      // The configured storage address is used when present, otherwise a built-in default; it must
      // end with a slash because the bucket name is appended directly.
      string awsUrl = _configuration["AppSettings:FileStorageAddress"] ?? "https://storage.example/";
      string bucketName = "crs-windows-production";
      // The leading slash is stripped so the key joins the bucket segment without a double slash;
      // for example "/db/a.zip" becomes "db/a.zip".
      string keyName = updateFile.Url.TrimStart('/');

      _logger.LogInformation($"DownloadToFileAsync :: {processDownloadModel.UpdateFile.FileName} Setting up blobContainer client");

      fullOutputPath = createOutputFilePath(updateFile.Url, outputDirectory);
      _logger.LogInformation($"{nameof(DownloadToFileAsync)} :: {processDownloadModel.UpdateFile.FileName} Setting up outputPath {fullOutputPath}");

      FileInfo downloadFileInfo = new(fullOutputPath);
      _logger.LogInformation("DownloadToFileAsync :: " + processDownloadModel.UpdateFile.FileName + " Write to disk");

      Uri? downloadUrl;
      // If the combined string is not an absolute URI, this block is skipped and the method
      // returns normally without downloading anything.
      if (Uri.TryCreate(awsUrl + bucketName + "/" + keyName, UriKind.Absolute, out downloadUrl))
      {
        _logger.LogInformation($"{nameof(DownloadToFileAsync)} :: {processDownloadModel.UpdateFile.FileName} Uri is {downloadUrl}");
        HttpClient httpClient = _httpClientFactory.CreateClient("with-proxy-support");

        // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed later
        // by DownloadThread instead of being buffered in memory.
        HttpResponseMessage response = await httpClient.GetAsync(downloadUrl.ToString(), HttpCompletionOption.ResponseHeadersRead, cts.Token);
        if (!response.IsSuccessStatusCode)
        {
          throw new CRSException((int)Errors.DOWNLOADTOFILEASYNC_HTTPSTATUS_NOT_OK, $"The request returned with HTTP status code {response.StatusCode}");
        }

        // -1 stands for a response with no Content-Length header; the same value is used as the
        // progress denominator.
        var totalData = response.Content.Headers.ContentLength ?? -1L;

        // An existing file is treated as a partial download. Its length on disk is the resume
        // offset, which only matches the bytes received because each chunk is flushed.
        if (_fileSystemService.FileExists(fullOutputPath))
        {
          _logger.LogInformation("DownloadToFileAsync :: " + processDownloadModel.UpdateFile.FileName + " File already exists, try to resume");

          // Resume download
          from = downloadFileInfo.Length;
          to = totalData;

          // The file is already as long as the full content, so progress is set to complete and no
          // body is read.
          if (from == to)
          {
            _logger.LogInformation("DownloadToFileAsync :: " + processDownloadModel.UpdateFile.FileName + " File is complete, no need to resume");
            progress.Report(1);
            return;
          }

          _logger.LogInformation($"{nameof(DownloadToFileAsync)} :: {processDownloadModel.UpdateFile.FileName} Set range header. From: {from}, To: {to}");

          // Modify http request for resume
          HttpRequestMessage resumeDownloadMessage = new(HttpMethod.Get, downloadUrl);
          // Requests from the current file length up to the full length; for example, a 400-byte
          // file of 1000 total asks for bytes 400 to 1000.
          resumeDownloadMessage.Headers.Range = new RangeHeaderValue(from, to);

          // Retry request
          response = await httpClient.SendAsync(resumeDownloadMessage, HttpCompletionOption.ResponseHeadersRead, cts.Token);
          // Only 206 Partial Content is accepted here, because a full 200 body appended at the
          // resume offset would duplicate the bytes already on disk.
          if (response.StatusCode != HttpStatusCode.PartialContent)
          {
            throw new CRSException((int)Errors.DOWNLOADTOFILEASYNC_HTTPSTATUS_NOT_OK, $"The resume request returned with HTTP status code {response.StatusCode}");
          }

          _logger.LogInformation($"{nameof(DownloadToFileAsync)} :: {processDownloadModel.UpdateFile.FileName} Open current file, set correct position ({downloadFileInfo.Length})");

          // Modify filemode and set position pointer
          fileMode = FileMode.Open;
          // FileMode.Open keeps the existing bytes, and writing resumes at this offset when
          // DownloadThread seeks to it.
          positionInFile = downloadFileInfo.Length;

          // Total downloaded are the downloaded bytes
          bytesDownloaded += from;
        }
        else
        {
          _logger.LogInformation("DownloadToFileAsync :: " + processDownloadModel.UpdateFile.FileName + " File does not exist, initial download");

          // First download    
          fileMode = FileMode.Create;
          positionInFile = 0;
        }

        // Task.Run moves the blocking stream.Read loop off the calling thread; the await
        // propagates any exception the loop throws to the catch clauses below.
        await Task.Run(() => DownloadThread());

        _logger.LogInformation("DownloadToFileAsync :: " + processDownloadModel.UpdateFile.FileName + " Download finished");

        async Task DownloadThread()
        {
          using FileStream localStream = _fileSystemService.CreateFile(fullOutputPath, fileMode, FileAccess.Write);
          // Positions the write at 0 for a new file or at the existing length for a resume.
          localStream.Seek(positionInFile, SeekOrigin.Begin);

          await using Stream stream = await response.Content.ReadAsStreamAsync();
          byte[] buffer = new byte[BUFFER_SIZE];
          int read = 0;
          // Read returns 0 only at the end of the body, which ends the loop.
          while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
          {
            // Cancellation is checked after each read, so the chunk just read is discarded and the
            // file keeps only fully written chunks.
            if (cts.IsCancellationRequested)
            {
              throw new TaskCanceledException();
            }

            await localStream.WriteAsync(buffer, 0, read, cts.Token);
            // Flushing per chunk keeps the file's length on disk in step with bytesDownloaded,
            // which a later resume relies on.
            await localStream.FlushAsync();

            bytesDownloaded += read;
            progress.Report(GetProgressPercentage(totalData, bytesDownloaded));
          }
        }
      }
    }
    catch (TaskCanceledException)
    {
      // Cancellation is rethrown unwrapped so callers can tell it apart from failures.
      throw;
    }
    catch (HttpRequestException ex) when (ex.InnerException is SocketException socketEx
        && socketEx.SocketErrorCode == SocketError.TimedOut)
    {
      // Only a socket timeout is logged here before being wrapped; the other HTTP failures fall
      // through to the later clauses.
      CRSException crsEx = CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_HTTP_REQUEST_TIMED_OUT_EXCEPTION, ex);
      _logger.LogError(crsEx, crsEx.Message);
      throw crsEx;
    }
    catch (HttpRequestException ex) when (ex.Message.Contains("SSL"))
    {
      // Matched by message text, so any HttpRequestException whose message contains "SSL" gets
      // this code.
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_HTTP_REQUEST_SSL_EXCEPTION, ex);
    }
    catch (ArgumentException ex)
    {
      // Also catches ArgumentNullException, which derives from ArgumentException.
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_ARGUMENT_EXCEPTION, ex);
    }
    catch (NotSupportedException ex)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_NOT_SUPP_EXCEPTION, ex);
    }
    catch (FileNotFoundException ex)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_FILE_NOT_FOUND_EXCEPTION, ex);
    }
    catch (System.Security.SecurityException ex)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_SECURITY_EXCEPTION, ex);
    }
    catch (DirectoryNotFoundException ex)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_DIR_NOT_FOUND_EXCEPTION, ex);
    }
    catch (UnauthorizedAccessException ex)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_UNAUTH_ACCESS_EXCEPTION, ex);
    }
    catch (PathTooLongException ex)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_PATH_TOO_LONG_EXCEPTION, ex);
    }
    catch (IOException ex)
    {
      // Placed after FileNotFound, DirectoryNotFound and PathTooLong, which derive from
      // IOException, so each of those keeps its own code.
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_IO_EXCEPTION, ex);
    }
    catch (ObjectDisposedException ex)
    {
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_OBJ_DISPOSED_EXCEPTION, ex);
    }
    catch (CRSException)
    {
      // A CRSException raised inside the try, such as a status-code failure, is rethrown as-is so
      // its code is not replaced by the general code below.
      throw;
    }
    catch (Exception ex)
    {
      // Any exception not matched above is wrapped with the general code.
      throw CRSException.Create((int)Errors.DOWNLOADTOFILEASYNC_GENERAL_EXCEPTION, ex);
    }
  }

  /// <summary>
  /// Numeric codes passed to CRSException; each value identifies the method and the kind of
  /// failure.
  /// </summary>
  private enum Errors
  {
    DOWNLOADTOFILEASYNC_HTTPSTATUS_NOT_OK = 42001,
    DOWNLOADTOFILEASYNC_EMPTY_URL = 42002,
    DOWNLOADTOFILEASYNC_EMPTY_OUTPUTFOLDER = 42003,
    DOWNLOADTOFILEASYNC_EMPTY_FULLOUTPUTPATH = 42004,
    DOWNLOADTOFILEASYNC_PROCESSDOWNLOADMODEL_NULL_ARG = 42005,
    DOWNLOADTOFILEASYNC_ARGUMENT_EXCEPTION = 42006,
    DOWNLOADTOFILEASYNC_NOT_SUPP_EXCEPTION = 42007,
    DOWNLOADTOFILEASYNC_FILE_NOT_FOUND_EXCEPTION = 42008,
    DOWNLOADTOFILEASYNC_SECURITY_EXCEPTION = 42009,
    DOWNLOADTOFILEASYNC_DIR_NOT_FOUND_EXCEPTION = 42010,
    DOWNLOADTOFILEASYNC_UNAUTH_ACCESS_EXCEPTION = 42011,
    DOWNLOADTOFILEASYNC_PATH_TOO_LONG_EXCEPTION = 42012,
    DOWNLOADTOFILEASYNC_IO_EXCEPTION = 42013,
    DOWNLOADTOFILEASYNC_OBJ_DISPOSED_EXCEPTION = 42014,
    CREATEOUTPUTFILEPATH_URL_NULL_ARG = 42015,
    CREATEOUTPUTFILEPATH_OUTPUTDIR_NULL_ARG = 42016,
    GETCONTENTLENGTH_HTTPCLIENT_NULL_ARG = 42017,
    GETCONTENTLENGTH_URL_NULL_ARG = 42018,
    GETCONTENTLENGTH_CANCTOKEN_NULL_ARG = 42019,
    GETCONTENTLENGTH_HTTPSTATUS_NOT_OK = 42020,
    DOWNLOADTOFILEASYNC_GENERAL_EXCEPTION = 42021,
    DOWNLOADTOFILEASYNC_HTTP_REQUEST_SSL_EXCEPTION = 42022,
    DOWNLOADTOFILEASYNC_HTTP_REQUEST_TIMED_OUT_EXCEPTION = 42023,
  }

  /// <summary>
  /// Returns a fraction rather than a percentage; for example, 250 of 1000 bytes gives 0.25.
  /// </summary>
  private double GetProgressPercentage(double totalSize, double currentSize)
  {
    return currentSize / totalSize;
  }

  /// <summary>
  /// The local file name is taken from the last segment of the download Url, so two files whose
  /// Urls end in the same name map to the same local path.
  /// </summary>
  private string createOutputFilePath(string url, string outputDirectory)
  {
    _logger.LogTrace("Executing DrasaZoApiClient::createOutputFilePath");
    _logger.LogInformation("Create path of outputfile");

    if (string.IsNullOrWhiteSpace(url))
    {
      throw CRSException.Create((int)Errors.CREATEOUTPUTFILEPATH_URL_NULL_ARG, new ArgumentNullException(nameof(url)));
    }

    if (string.IsNullOrWhiteSpace(outputDirectory))
    {
      throw CRSException.Create((int)Errors.CREATEOUTPUTFILEPATH_OUTPUTDIR_NULL_ARG, new ArgumentNullException(nameof(outputDirectory)));
    }

    // Validation runs first so empty or whitespace inputs raise CRSException with a specific code
    // instead of failing inside the file system service.
    string fileName = _fileSystemService.GetFileName(url);

    string path = _fileSystemService.CombinePaths(outputDirectory, fileName);

    _logger.LogInformation($"Path: {path}");

    return path;
  }

  /// <summary>
  /// Reads only the headers of a GET response and returns its Content-Length, which is null when
  /// the server sends no length.
  /// </summary>
  private async Task<long?> getContentLength(HttpClient httpClient, string url, CancellationToken cancellationToken)
  {
    _logger.LogTrace("Executing DrasaZoApiClient::getContentLength");
    _logger.LogInformation("Get content-length of file");

    if (httpClient is null)
    {
      throw CRSException.Create((int)Errors.GETCONTENTLENGTH_HTTPCLIENT_NULL_ARG, new ArgumentNullException(nameof(httpClient)));
    }

    if (string.IsNullOrWhiteSpace(url))
    {
      throw CRSException.Create((int)Errors.GETCONTENTLENGTH_URL_NULL_ARG, new ArgumentNullException(nameof(url)));
    }

    _logger.LogInformation($"Get content-length of file: {url}");

    long? contentLength;

    using (HttpResponseMessage headResponse = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
    {
      // Only exactly 200 OK is accepted; other success codes such as 206 also throw.
      if (headResponse.StatusCode != HttpStatusCode.OK)
      {
        throw CRSException.Create((int)Errors.GETCONTENTLENGTH_HTTPSTATUS_NOT_OK);
      }

      // Read while the response is still open; the using block disposes it before the value is
      // returned.
      contentLength = headResponse.Content.Headers.ContentLength;

      _logger.LogInformation($"Content-length of file: {contentLength ?? 0}");
    }

    return contentLength;
  }
    #endregion DrasaZoApiClient Members
}
