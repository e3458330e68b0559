/*
 * Resolves which copy of a PDF document (FAQ, license agreement or privacy statement) to show,
 * downloads a newer server copy, and renders a PDF's pages into bitmaps. SetPathToDocumentAsync
 * must run first. It records the document type, builds the language-specific file name, asks the
 * server for its size and looks for the file on disk. From that it chooses a server URL, a local
 * path or an empty path. The paths and sizes it leaves in private fields are what
 * DownloadDocumentAsync later reads to fetch the server copy into the local folder.
 * ConvertPDFToConvertDocument is independent of that state: it turns every page of a given PDF
 * into a frozen image sized to the main window's width.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public class FennozoDocHelperFunctions : GlobalHelperFunctions, IFennozoDocHelperFunctions
    {
        /// <summary>
        /// Numeric codes that each method wraps into a CRSException, grouped by method, so a
        /// failure can be traced to the method and the kind of exception behind it.
        /// </summary>
        private enum Errors
        {
            SETPATHTODOCUMENTASYNC_PREFERENCES_NULL_REFERENCES = 43401,
            SETPATHTODOCUMENTASYNC_INVALIDOPERATION_EXCEPTION = 43402,
            SETPATHTODOCUMENTASYNC_ARGUMENT_NULL_EXCEPTION = 43403,
            SETPATHTODOCUMENTASYNC_GENERAL_EXCEPTION = 43404,
            [Obsolete]
            SETKBDOCUMENTNAMETODOWNLOAD_VEHICLEKBDOCUMENT_NULL_REFERENCE = 43405,
            [Obsolete]
            SETKBDOCUMENTNAMETODOWNLOAD_ARGUMENTNULL_EXCEPTION = 43406,
            [Obsolete]
            SETKBDOCUMENTNAMETODOWNLOAD_GENERAL_EXCEPTION = 43407,
            [Obsolete]
            SETKBLOCALDOCUMENTNAME_LOCALFOLDER_NULL_REFERENCE = 43408,
            [Obsolete]
            SETKBLOCALDOCUMENTNAME_FENNOZODOCUMENT_NULL_REFERENCE = 43409,
            [Obsolete]
            SETKBLOCALDOCUMENTNAME_GENERAL_EXCEPTION = 43410,
            DOWNLOADDOCUMENTASYNC_PROGRESS_ARGUMENT_NULL = 43411,
            DOWNLOADDOCUMENTASYNC_FENNOZODOCUMENTPATH_NULL_REFERENCE = 43411,
            DOWNLOADDOCUMENTASYNC_LOCALFOLDER_NULL_REFERENCE = 43412,
            DOWNLOADDOCUMENTASYNC_INTERNET_INVALIDOPERATION_EXCEPTION = 43413,
            CONVERTPDFTOCONVERTDOCUMENT_DOCUMENTNAME_ARGUMENT_NULL = 43414,
            CONVERTPDFTOCONVERTDOCUMENT_ARGUMENTNULL_EXCEPTION = 43415,
            CONVERTPDFTOCONVERTDOCUMENT_EXTERNALEXCEPTION_EXCEPTION = 43416,
            CONVERTPDFTOCONVERTDOCUMENT_GENERAL_EXCEPTION = 43417,
            [Obsolete]
            ISKBDOCUMENTINTEMPFOLDER_FENNOZODOCUMENT_NULL_REFERENCE = 43418,
            [Obsolete]
            SETFENNOZODOCUMENTFROMSELECTEDKBDOCUMENT_ARGUMENTNULLL_EXCEPTION = 43419,
            [Obsolete]
            SETFENNOZODOCUMENTFROMSELECTEDKBDOCUMENT_ARGUMENTOUTOFRANGE_EXCEPTION = 43420,
            [Obsolete]
            SETFENNOZODOCUMENTFROMSELECTEDKBDOCUMENT_GENERAL_EXCEPTION = 43421,
            SETFENNOZODOCUMENT_LANGUAGEABBR_NULL_ARGUMENT = 43422,
            FINDSERVERDOCUMENTASYNC_PREFERENCES_NULL_ARGUMENT = 43423,
            FINDSERVERDOCUMENTASYNC_LANGUAGEABBR_NULL_ARGUMENT = 43424,
            FINDSERVERDOCUMENTASYNC_DOCTYPE_INVALIDOPERATION_EXCEPTION = 43425,
            FINDSERVERDOCUMENTASYNC_GENERAL_EXCEPTION = 43426,
            FINDLOCALDOCUMENT_FENNOZODOCUMENT_NULL_REFERENCE = 43427,
            FINDLOCALDOCUMENT_DOCTYPE_INVALIDOPERATION_EXCEPTION = 43428,
            RASTERISEPDFPAGE_RAWIMAGEBYTES_ARGUMENT_NULL = 43429,
            RASTERISEPDFPAGE_ARGUMENT_NULL_EXCEPTION = 43430,
            RASTERISEPDFPAGE_INVALIDOPERATION_EXCEPTION = 43431,
            RASTERISEPDFPAGE_GENERAL_EXCEPTION = 43432,
        }

        /// <summary>
        /// Injected collaborators; the constructor rejects a null for any of them, so the methods
        /// never check these fields themselves.
        /// </summary>
        private readonly Services.ICRSPreferenceService _preferenceService;
        private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly Services.Reachability.ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
        private readonly Services.FileSystem.IFileSystemService _fileSystemService;

        /// <summary>
        /// Holds either the document service base address plus "/" plus the relative server path,
        /// or a local file path, or an empty string when no copy was found; DownloadDocumentAsync
        /// downloads from this value.
        /// </summary>
        public string FennozoDocumentPath { get; set; }
        /// <summary>
        /// Size of the chosen copy, taken from the server size query or from the local file's
        /// length, and 0 when nothing was found.
        /// </summary>
        public long DocumentSize { get; set; }
        /// <summary>
        /// True only when SetPathToDocumentAsync picked the server copy; DownloadDocumentAsync
        /// clears it after any download attempt, including one that failed and was only logged.
        /// </summary>
        public bool DocumentNeedsToBeDownloaded { get; private set; }

        /// <summary>
        /// Set at the start of SetPathToDocumentAsync and read by the switches in the three private
        /// helpers, so it must be assigned before any of them runs.
        /// </summary>
        private Models.FennozoDocType _docType;
        /// <summary>
        /// A value of 0 means the copy was not found or not checked; SetPathToDocumentAsync
        /// compares the two to decide whether the server copy differs from the local one.
        /// </summary>
        private long? _serverSize, _localSize;
        /// <summary>
        /// File name built by setFennozoDocument, for example "faq_enu.pdf" for the FAQ in the
        /// default language; both the server path and the local path end with it.
        /// </summary>
        private string _fennozoDocument;
        /// <summary>
        /// Relative server path such as "crs-documents/faq/enu/faq_enu.pdf", appended to the
        /// document service base address.
        /// </summary>
        private string _uriString;
        /// <summary>
        /// The local folder is also the download target in DownloadDocumentAsync, so
        /// findLocalDocument must have set it before a download.
        /// </summary>
        private string _localPath;
        private string _localFolder;

        public FennozoDocHelperFunctions(
            ILogger<FennozoDocHelperFunctions> logger,
            Services.ICRSPreferenceService preferenceService,
            INetworkStatusHelperFunctions networkStatusHelperFunctions,
            IDeviceHelperFunctions deviceHelperFunctions,
            Services.Reachability.ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
            Services.FileSystem.IFileSystemService fileSystemService
            )  : base(logger)
        { 
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _checkFennozoServiceReachabilityBusinessService = checkFennozoServiceReachabilityBusinessService ?? throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));

            // Start with empty strings and zero sizes so nothing is null before the first
            // SetPathToDocumentAsync; an empty path or folder is rejected by
            // DownloadDocumentAsync.
            this.FennozoDocumentPath = string.Empty;
            this.DocumentSize = 0;

            _serverSize = 0;
            _localSize = 0;
            _fennozoDocument = string.Empty;
            _uriString = string.Empty;
            _localPath = string.Empty;
            _localFolder = string.Empty;

        }

        /// <summary>
        /// Returns the current document type
        /// </summary>        
        public Models.FennozoDocType GetDocumentType()
        {
            // Before any call to SetPathToDocumentAsync this is the enum's default value.
            return _docType;
        }

        /// <summary>
        /// If online services are available and a newer version of this document is available, set the path
        /// to that document, If not get the document from the local disk IF the local document is
        /// not found, use the default english doc.
        /// </summary>
        /// <param name="type">type of the document, FAQ, LICENSE_AGREEMENT, PRIVACY_STATEMENT</param>        
        public async System.Threading.Tasks.Task SetPathToDocumentAsync(Models.FennozoDocType type)
        {

            // Lowercased to "enu", the fallback used when the preferred language has no
            // abbreviation or no local copy exists.
            const string DEFAULT_LANGUAGE_ABBR = "ENU";
            string language_abbr = DEFAULT_LANGUAGE_ABBR.ToLower();

            bool localDocFound = false;

            // Must come before setFennozoDocument, whose switch reads _docType to pick the file
            // name pattern.
            _docType = type;

            Models.Preferences.CRSPreferences preferences = _preferenceService.CRSPreferences;

            // Checked outside the try block, so this CRSException reaches the caller directly with
            // its own code.
            if (preferences is null)
            {
                string ex_msg = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_preferenceService.CRSPreferences));
                throw Models.Exceptions.CRSException.Create((int)Errors.SETPATHTODOCUMENTASYNC_PREFERENCES_NULL_REFERENCES, new NullReferenceException(ex_msg));
            }

            try
            {
                // Single throws InvalidOperationException when no language, or more than one,
                // matches the preference locale; the catch below wraps that as
                // SETPATHTODOCUMENTASYNC_INVALIDOPERATION_EXCEPTION.
                language_abbr = CRSGlobals.Language.LanguageList.Single(s => s.LanguageLocale == preferences.CRS_Language).LanguageAbbreviation.ToLower();
                if (String.IsNullOrEmpty(language_abbr))
                    language_abbr = DEFAULT_LANGUAGE_ABBR.ToLower();

                // Order matters: the file name must exist before findServerDocumentAsync builds
                // the server path from it and before findLocalDocument builds the local path.
                setFennozoDocument(language_abbr);

                // Leaves _serverSize at 0 when online services are off or the service is
                // unreachable, which rules out the server branch below.
                await findServerDocumentAsync(preferences, language_abbr);

                // Besides reporting whether the file exists, this sets _localFolder, _localPath
                // and _localSize, which the branches below and DownloadDocumentAsync rely on.
                localDocFound = findLocalDocument();

                // Server copy wins when online services are on, the server reported a positive
                // size and the sizes differ. With server 2048 and local 2048 the local file is
                // kept; with server 2048 and no local file (_localSize 0) the server URL is
                // chosen. A null _serverSize makes the comparison false.
                if ((preferences.OnlineServicesEnabled == true) && (_serverSize > 0) && (_serverSize != _localSize))
                {
                    this.FennozoDocumentPath = CRSAppConfiguration.AppConfiguration.Instance.DocServiceBaseAddress + "/" + _uriString;
                    this.DocumentSize = _serverSize.Value;
                    // The local copy at _localPath is removed, so if the later download fails no
                    // copy in this language is left on disk.
                    _fileSystemService.DeleteFile(_localPath);
                    this.DocumentNeedsToBeDownloaded = true;
                    ALogger.LogInformation("Removed local document. Use server document");
                }
                else if (localDocFound == true)
                {
                    this.FennozoDocumentPath = _localPath;
                    this.DocumentSize = _localSize.Value;
                    this.DocumentNeedsToBeDownloaded = false;
                }
                else
                {
                    // Falls back to the default language on disk only; the server is not asked
                    // again for the default-language document.
                    setFennozoDocument(DEFAULT_LANGUAGE_ABBR.ToLower());
                    localDocFound = findLocalDocument();

                    if (localDocFound == true)
                    {
                        this.FennozoDocumentPath = _localPath;
                        this.DocumentSize = _localSize.Value;
                        this.DocumentNeedsToBeDownloaded = false;
                    }
                    else
                    {
                        // No copy anywhere: callers receive an empty path and zero size rather
                        // than an exception.
                        this.FennozoDocumentPath = string.Empty;
                        this.DocumentSize = 0;
                        this.DocumentNeedsToBeDownloaded = false;
                    }
                }
            }

            catch (InvalidOperationException ex)
            {
                // The CRSException catch below must stay before the general catch so that codes
                // raised by the helpers keep their own value instead of being rewrapped as
                // SETPATHTODOCUMENTASYNC_GENERAL_EXCEPTION.
                throw Models.Exceptions.CRSException.Create((int)Errors.SETPATHTODOCUMENTASYNC_INVALIDOPERATION_EXCEPTION, ex);
            }
            catch (ArgumentNullException ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.SETPATHTODOCUMENTASYNC_ARGUMENT_NULL_EXCEPTION, ex);
            }
            catch (Models.Exceptions.CRSException) { throw; }
            catch (Exception ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.SETPATHTODOCUMENTASYNC_GENERAL_EXCEPTION, ex);
            }
        }

        /// <summary>
        /// If there is a new document, download it
        /// </summary>
        /// <param name="cancellationToken">to support cancelling the task</param>
        /// <param name="progress">to support progressbar</param>
        public async System.Threading.Tasks.Task DownloadDocumentAsync(System.Threading.CancellationToken cancellationToken, System.IProgress<double> progress)
        {
            // A progress reporter is required because it is passed straight to the download call.
            if (progress is null)
                throw Models.Exceptions.CRSException.Create((int)Errors.DOWNLOADDOCUMENTASYNC_PROGRESS_ARGUMENT_NULL, new ArgumentNullException(nameof(progress)));

            // Preferences are loaded again here, and reachability is checked again, so the
            // decision reflects the state at download time rather than when the path was set.
            Models.Preferences.CRSPreferences preferences = _preferenceService.Load();
            bool fennozoServiceReachable = await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("VRS service");

            // When either condition fails, the else branch throws with the user-facing message
            // that an internet connection is required.
            if ((preferences.OnlineServicesEnabled == true) && (fennozoServiceReachable == true))
            {
                // Both checks depend on a prior SetPathToDocumentAsync: it sets the path, and
                // findLocalDocument sets the folder.
                if (String.IsNullOrWhiteSpace(FennozoDocumentPath))
                {
                    string ex_msg = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(FennozoDocumentPath));
                    throw Models.Exceptions.CRSException.Create((int)Errors.DOWNLOADDOCUMENTASYNC_FENNOZODOCUMENTPATH_NULL_REFERENCE, new NullReferenceException(ex_msg));
                }

                if (String.IsNullOrWhiteSpace(_localFolder))
                {
                    string ex_msg = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_localFolder));
                    throw Models.Exceptions.CRSException.Create((int)Errors.DOWNLOADDOCUMENTASYNC_LOCALFOLDER_NULL_REFERENCE, new NullReferenceException(ex_msg));
                }

                try
                {
                    // Builds a client for the update server using the address and credentials from
                    // preferences, then downloads FennozoDocumentPath into _localFolder, reporting
                    // to progress and honouring the token.
                    await new DrasaZo.DrasaZoClientBuilder()
                        .SetDownloadServer(
                        preferences.UpdateServerAddress
                        , preferences.UpdateServerUsername
                        , preferences.UpdateServerPassword)
                    .Build()
                    .Data.DownloadDataAsync(FennozoDocumentPath, _localFolder, cancellationToken, progress);
                }
                catch (TaskCanceledException tcex)
                {
                    ALogger.LogError("Downloading of the document was canceled. ExceptionMessage: {0}", tcex.Message);
                }
                catch (OperationCanceledException ocex)
                {
                    ALogger.LogError("Downloading of the document was canceled. ExceptionMessage: {0}", ocex.Message);
                }
                catch (Exception ex)
                {
                    ALogger.LogError("Downloading of the document failed. ExceptionMessage: {0}", ex.Message);
                }
            }
            else
            {
                string msg = $"Download failed, onlineservices:{preferences.OnlineServicesEnabled}, Service reachable:{fennozoServiceReachable}";
                throw Models.Exceptions.CRSException.Create((int)Errors.DOWNLOADDOCUMENTASYNC_INTERNET_INVALIDOPERATION_EXCEPTION,
                    global::CRS.Fennozo.Resources.Windows.Resource.INTERNET_CONNECTION_IS_REQUIRED,
                    new InvalidOperationException(msg));
            }

            // Reached after every attempt in the online branch, whether it succeeded or its
            // failure was logged; not reached when the offline branch throws.
            DocumentNeedsToBeDownloaded = false;
        }

        /// <summary>
        /// Converts a PDF document to a list of bitmap images.
        /// </summary>
        public Models.ConvertDocument ConvertPDFToConvertDocument(string documentName)
        {
            if (documentName is null)
                Models.Exceptions.CRSException.Create((int)Errors.CONVERTPDFTOCONVERTDOCUMENT_DOCUMENTNAME_ARGUMENT_NULL, new ArgumentNullException(nameof(documentName)));

            // Pages are added to this object one by one; a PDF with no pages yields an empty
            // document.
            Models.ConvertDocument convertDocument = new Models.ConvertDocument();

            try
            {
                // The PDF library is initialised on every call, before the document is loaded.
                Patagames.Pdf.Net.PdfCommon.Initialize();

                // Disposing the document only after the loop keeps every page available while it
                // is being rendered.
                using (Patagames.Pdf.Net.PdfDocument pdfDoc = Patagames.Pdf.Net.PdfDocument.Load(documentName))
                {
                    int page_num = 0;

                    foreach (Patagames.Pdf.Net.PdfPage pdfPage in pdfDoc.Pages)
                    {
                        // The page's aspect ratio scales the bitmap height to the window width.
                        // For a 595 by 842 page and a 1000 pixel window, proportional is about
                        // 1.415, so the bitmap is 1000 by 1415.
                        float proportional = pdfPage.Height / pdfPage.Width;
                        // Read again for every page, each time through the UI dispatcher.
                        var window_width = (int)this.GetScreenWidth();
                        int height = (int)(proportional * window_width);

                        using (Patagames.Pdf.Net.PdfBitmap pdfBitmap = new Patagames.Pdf.Net.PdfBitmap(window_width, height, true))
                        {
                            // The bitmap is filled with white before rendering, so areas the page
                            // does not paint show as white.
                            pdfBitmap.FillRect(0, 0, window_width, height, Patagames.Pdf.FS_COLOR.White);
                            // The FPDF_ANNOT flag makes the render include the page's annotations
                            // as well as its content.
                            pdfPage.Render(pdfBitmap, 0, 0, window_width, height, Patagames.Pdf.Enums.PageRotate.Normal, Patagames.Pdf.Enums.RenderFlags.FPDF_ANNOT);

                            using (var memory = new System.IO.MemoryStream())
                            {
                                // The page is encoded as PNG and its bytes handed to
                                // rasterisePDFPage; page_num starts at 0 and rises by one per
                                // page, so pages keep their PDF order.
                                pdfBitmap.Image.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                                byte[] rawImageBytes = memory.ToArray();
                                System.Windows.Media.Imaging.BitmapImage bitmapImage = rasterisePDFPage(rawImageBytes);
                                convertDocument.AddPageToDocument(page_num++, bitmapImage);
                            }
                        }
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.CONVERTPDFTOCONVERTDOCUMENT_ARGUMENTNULL_EXCEPTION, ex);
            }
            catch (ExternalException ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.CONVERTPDFTOCONVERTDOCUMENT_EXTERNALEXCEPTION_EXCEPTION, ex);
            }
            catch (Models.Exceptions.CRSException) { throw; }
            catch (Exception ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.CONVERTPDFTOCONVERTDOCUMENT_GENERAL_EXCEPTION, ex);
            }

            return convertDocument;
        }
       
        /// <summary>
        /// Returns the main window's actual width, not the screen's, truncated to an int.
        /// </summary>
        private int GetScreenWidth()
        {
            int screenWidth = -1;

            // Dispatcher.Invoke runs the delegate on the UI thread and blocks until it finishes,
            // so screenWidth is assigned before the return below; an exception inside the delegate
            // propagates to the caller.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                screenWidth = (int)System.Windows.Application.Current.MainWindow.ActualWidth;
            }));

            return screenWidth;
        }

        /// <summary>        
        /// Find the attributes for the Fennozo document.
        /// </summary>
        /// <param name="language_abbr">Language abbrevations</param>        
        private void setFennozoDocument(string language_abbr)
        {
            // A blank abbreviation is rejected because it would produce names such as "faq_.pdf".
            if (string.IsNullOrWhiteSpace(language_abbr))
                throw Models.Exceptions.CRSException.Create((int)Errors.SETFENNOZODOCUMENT_LANGUAGEABBR_NULL_ARGUMENT, new ArgumentNullException(nameof(language_abbr)));

            // An unknown type is only logged and leaves _fennozoDocument as it was. If it is still
            // empty, findLocalDocument throws when it reaches its own check.
            switch (_docType)
            {
                case Models.FennozoDocType.FAQ:
                    _fennozoDocument = $"faq_{language_abbr}.pdf";
                    break;
                case Models.FennozoDocType.LICENSE_AGREEMENT:
                    _fennozoDocument = $"license_agreement_{language_abbr}.pdf";
                    break;
                case Models.FennozoDocType.PRIVACY_STATEMENT:
                    _fennozoDocument = $"Solmevel_Privacy_Policy_{language_abbr}.pdf";
                    break;
                default:
                    ALogger.LogError(string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.INVALID_OPERATION_DOCTYPE, _docType));
                    break;
            }
        }

        /// <summary>
        /// Find the attributes for the Fennozo document and try to locate it on the server
        /// </summary>
        /// <param name="preferences">user preferences</param>
        /// <param name="language_abbr">language_abbr</param>
        private async System.Threading.Tasks.Task findServerDocumentAsync(Models.Preferences.CRSPreferences preferences, string language_abbr)
        {

            // Both arguments are validated again here, so this helper can be called with any input
            // and still fail with its own error code.
            if (preferences is null)
                throw Models.Exceptions.CRSException.Create((int)Errors.FINDSERVERDOCUMENTASYNC_PREFERENCES_NULL_ARGUMENT, new ArgumentNullException(nameof(preferences)));
            if (string.IsNullOrWhiteSpace(language_abbr))
                throw Models.Exceptions.CRSException.Create((int)Errors.FINDSERVERDOCUMENTASYNC_LANGUAGEABBR_NULL_ARGUMENT, new ArgumentNullException(nameof(language_abbr)));

            // When online services are off or the service is unreachable, the else branch sets
            // _serverSize to 0, which keeps SetPathToDocumentAsync from choosing the server.
            bool fennozoServiceReachable = await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync("VRS service");

            if ((preferences.OnlineServicesEnabled == true) && (fennozoServiceReachable == true))
            {
                ALogger.LogInformation("Checking server document size");
                var cancellationTokenSource = new System.Threading.CancellationTokenSource();

                // The server folder differs per document type while the last two segments repeat
                // the language and file name, for example
                // "crs-documents/license_agreements/enu/license_agreement_enu.pdf".
                switch (_docType)
                {
                    case Models.FennozoDocType.FAQ:
                        _uriString = $"crs-documents/faq/{language_abbr}/{_fennozoDocument}";
                        break;
                    case Models.FennozoDocType.LICENSE_AGREEMENT:
                        _uriString = $"crs-documents/license_agreements/{language_abbr}/{_fennozoDocument}";
                        break;
                    case Models.FennozoDocType.PRIVACY_STATEMENT:
                        _uriString = $"crs-documents/Privacy_Policy/{language_abbr}/{_fennozoDocument}";
                        break;
                    default:
                        string msg = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.INVALID_OPERATION_DOCTYPE, _docType);
                        throw Models.Exceptions.CRSException.Create((int)Errors.FINDSERVERDOCUMENTASYNC_DOCTYPE_INVALIDOPERATION_EXCEPTION, new InvalidOperationException());
                }

                try
                {
                    // The size query uses the document service base address, the same base that
                    // SetPathToDocumentAsync prefixes to _uriString; the client is disposed once
                    // the size is read.
                    using (DrasaZo.DrasaZoClient client = new DrasaZo.DrasaZoClientBuilder().SetDownloadServer(CRSAppConfiguration.AppConfiguration.Instance.DocServiceBaseAddress).Build())
                    {
                        var size = await client.Data.GetSizeAsync(_uriString, cancellationTokenSource.Token);
                        _serverSize = size;
                        ALogger.LogInformation($"{_uriString} : {_serverSize}");
                    }
                }
                catch (Exception ex)
                {
                    throw Models.Exceptions.CRSException.Create((int)Errors.FINDSERVERDOCUMENTASYNC_GENERAL_EXCEPTION, ex);
                }
            }
            else
            {
                _serverSize = 0;
            }
        }

        /// <summary>
        /// Find the attributes for the Fennozo document and try to locate it on the local disk
        /// </summary>
        private bool findLocalDocument()
        {
            // Requires setFennozoDocument to have produced a file name first.
            if (string.IsNullOrWhiteSpace(_fennozoDocument))
            {
                string ex_msg = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.NULL_REFERENCE_DEFAULT, nameof(_fennozoDocument));
                throw Models.Exceptions.CRSException.Create((int)Errors.FINDLOCALDOCUMENT_FENNOZODOCUMENT_NULL_REFERENCE, new NullReferenceException(ex_msg));
            }

                bool document_found = false;

                // The folder comes from the device helpers for each type. It is set even when the
                // file is missing, because DownloadDocumentAsync later downloads into it.
                switch (_docType)
                {
                    case Models.FennozoDocType.FAQ:
                        _localFolder = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetFAQFolderPath());
                        break;
                    case Models.FennozoDocType.LICENSE_AGREEMENT:
                        _localFolder = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetLicenceAgreementFolderPath());
                        break;
                    case Models.FennozoDocType.PRIVACY_STATEMENT:
                        _localFolder = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetPrivacyStatementFolderPath());
                        break;
                    default:
                        string msg = string.Format(Services.ExceptionManagement.Resources.ExceptionStrings.INVALID_OPERATION_DOCTYPE, _docType);
                        throw Models.Exceptions.CRSException.Create((int)Errors.FINDLOCALDOCUMENT_DOCTYPE_INVALIDOPERATION_EXCEPTION, new InvalidOperationException());
                }
            
                // The full path is the type's folder plus the language-specific file name, for
                // example the FAQ folder plus "faq_enu.pdf".
                _localPath = _fileSystemService.CombinePaths(_localFolder, _fennozoDocument);

                // When found, the file's length becomes _localSize for the size comparison; when
                // missing, _localSize is reset to 0 so a size from an earlier call cannot make a
                // stale match.
                if (_fileSystemService.FileExists(_localPath))
                {
                    document_found = true;
                    var info = _fileSystemService.GetFileInfo(_localPath);
                    _localSize = (info.Length);
                    ALogger.LogInformation($"local document found: {_localPath}, size: {_localSize}");
                }
                else
                {
                    document_found = false; _localSize = 0;
                }
                return document_found;
        }

        /// <summary>
        /// Converts the rawImageBytes to a frozen bitmap image
        /// </summary>
        /// <param name="rawImageBytes"></param>
        private System.Windows.Media.Imaging.BitmapImage rasterisePDFPage(byte[] rawImageBytes)
        {
            // Turns encoded image bytes, PNG as produced by ConvertPDFToConvertDocument, into a
            // BitmapImage; a null or empty array is rejected before decoding.
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            System.IO.Stream stream = null;

            if ((rawImageBytes is null) || (rawImageBytes.Count() == 0))
                throw Models.Exceptions.CRSException.Create((int)Errors.RASTERISEPDFPAGE_RAWIMAGEBYTES_ARGUMENT_NULL, new ArgumentNullException(nameof(rawImageBytes)));

            try
            {
                // The stream is set as StreamSource between BeginInit and EndInit, the order
                // BitmapImage requires for its initialisation.
                stream = new System.IO.MemoryStream(rawImageBytes);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                // Freezing makes the image read-only, which lets it be used on threads other than
                // the one that created it.
                bitmapImage.Freeze();
            }
            catch (ArgumentNullException ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.RASTERISEPDFPAGE_ARGUMENT_NULL_EXCEPTION, ex);
            }
            catch (InvalidOperationException ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.RASTERISEPDFPAGE_INVALIDOPERATION_EXCEPTION, ex);
            }
            catch (Exception ex)
            {
                throw Models.Exceptions.CRSException.Create((int)Errors.RASTERISEPDFPAGE_GENERAL_EXCEPTION, ex);
            }
            return bitmapImage;
            
        }
    }
}
