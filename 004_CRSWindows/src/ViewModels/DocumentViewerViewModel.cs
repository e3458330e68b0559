/*
 * Backs a paged document viewer. The loading command gets the requested document type, has the
 * helper resolve and download the file if needed, converts it off the UI thread into a paged
 * document, and shows page zero. The next and previous commands move the current index and
 * re-render through displayPage. Each render recomputes CanGoToNext and CanGoToPrevious from the
 * index and page count. A missing file or unsupported type sets a type-specific ErrorMessage and
 * raises a CRSException.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class DocumentViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// Numeric codes passed to CRSException.Create so each failure point in this class has its
        /// own distinct code.
        /// </summary>
        private enum Errors
        {
            ONLOADINGDOCUMENTVIEWERASYNC_DOCUMENT_INVALIDOPERATION_EXCEPTION = 43301,
            GETDOCUMENTASYNC_DOCUMENTTYPE_INVALIDOPERATION_EXCEPTION = 43302
        }

        /// <summary>
        /// Copied from DocumentToOpen each time the viewer loads; it chooses the download path and
        /// the error text shown on failure.
        /// </summary>
        public FennozoDocType DocType;
        private readonly ILogger _logger;
        private readonly IFennozoDocHelperFunctions _fennozoDocFunctions;
        private readonly IFileSystemService _fileSystemService;

        /// <summary>
        /// Holds the converted pages; it stays null until loading succeeds, and displayPage skips
        /// rendering while it is null.
        /// </summary>
        private ConvertDocument _convertDocument;
        /// <summary>
        /// Created once in the constructor; its token is passed to the document download.
        /// </summary>
        private CancellationTokenSource _cts;

        private int _currentPageIndex;
        private int _pageNumber;
        private int? _numberOfDocumentPages;
        private BitmapImage? _currentPageImage;
        private double _progress;
        private bool _showDocument;
        private string? _errorMessage;
        private bool _isBusy;
        private bool _canGoToNext;
        private bool _canGoToPrevious;

        public RelayCommand PreviousCommand { get; set; }
        public RelayCommand NextCommand { get; set; }

        public DocumentViewerViewModel(
            ILogger<DocumentViewerViewModel> logger,
            IFennozoDocHelperFunctions fennozoDocFunctions,
            IFileSystemService fileSystemService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _fennozoDocFunctions = fennozoDocFunctions ?? throw new ArgumentNullException(nameof(fennozoDocFunctions));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));

            // The async lambda lets the command start loading without blocking the caller.
            LoadingCommand = new RelayCommand(async () =>
            {
                await onLoadingDocumentViewerAsync();
            });

            // Initialize commands
            PreviousCommand = new RelayCommand(GoToPreviousPage);
            NextCommand = new RelayCommand(GoToNextPage);

            _cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Zero-based index of the shown page; the setter keeps PageNumber one ahead of it, so
        /// index 2 shows as page 3.
        /// </summary>
        public int CurrentPageIndex
        {
            get=> _currentPageIndex;
            set
            {
                Set(ref _currentPageIndex, value);
                PageNumber = _currentPageIndex + 1;
            }
        }

        public int PageNumber
        {
            get=> _pageNumber;
            set=> Set(ref _pageNumber, value);
        }
        
        /// <summary>
        /// Null until a document has been converted; both CanGoTo checks treat null as having
        /// nowhere to move.
        /// </summary>
        public int? NumberOfDocumentPages
        {
            get=> _numberOfDocumentPages;
            set=> Set(ref _numberOfDocumentPages, value);
        }

        public BitmapImage? CurrentPageImage
        {
            get=> _currentPageImage;
            set=> Set(ref _currentPageImage, value);
        }

        public double Progress
        {
            get=> _progress;
            set=> Set(ref _progress, value);
        }

        public bool ShowDocument
        {
            get=> _showDocument;
            set=> Set(ref _showDocument, value);
        }

        public string? ErrorMessage
        {
            get=> _errorMessage;
            set=> Set(ref _errorMessage, value);
        }

        public bool IsBusy
        {
            get=> _isBusy;
            set=> Set(ref _isBusy, value);
        }

        public bool CanGoToNext
        {
            get=> _canGoToNext;
            set
            {
                // The notification is raised only when the flag actually changes, since
                // displayPage reassigns it on every render.
                if (_canGoToNext != value)
                {
                    Set(ref _canGoToNext, value);
                }
            }
        }

        public bool CanGoToPrevious
        {
            get=> _canGoToPrevious;
            set
            {
                if (_canGoToPrevious != value)
                {
                    Set(ref _canGoToPrevious, value);
                }       
            }
        }

        public RelayCommand LoadingCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Go to the next page if the last page of the document is not reached.
        /// </summary>
        public void GoToNextPage()
        {
            _logger.LogInformation("Go to next page...");
            // The postfix increment keeps the old index for the bounds test while the property
            // already holds the new one. With 5 pages and index 3, the index becomes 4, 3 < 4
            // holds, and page 4 is shown. At index 4 it briefly becomes 5, the test 4 < 4 fails,
            // and it is clamped back to 4 with no re-render.
            int currentPageIndex = CurrentPageIndex++;

            if (currentPageIndex < (NumberOfDocumentPages - 1))
            {
                displayPage(CurrentPageIndex);
            }
            else
            {
                CurrentPageIndex = (int)NumberOfDocumentPages - 1;
            }
        }

        /// <summary>
        /// Set whether the User is allowed to go further to the next documentpage.
        /// </summary>
        public void CanGoToNextPage()
        {
            if (NumberOfDocumentPages.HasValue)
            {
                // A count of zero gets its own branch, so an empty document never enables Next.
                if (NumberOfDocumentPages.Value > 0)
                {
                    // Only an index exactly on the last page disables Next; any other index
                    // enables it.
                    if (CurrentPageIndex == NumberOfDocumentPages.Value - 1)
                    {
                        _logger.LogInformation("Reached last page of document, unable to go to next page or document contains no pages... ");
                        CanGoToNext = false;
                    }
                    else
                    {
                        _logger.LogInformation("Last page not reached, be able to go to next page...");
                        CanGoToNext = true;
                    }
                }
                else
                {
                    _logger.LogInformation("Reached last page of document, unable to go to next page or document contains no pages... ");
                    CanGoToNext = false;
                }
            }
            else
            {
                CanGoToNext = false;
            }
        }

        /// <summary>
        /// Go to the previous page if the first page of the document is not reached.
        /// </summary>
        public void GoToPreviousPage()
        {
            _logger.LogInformation("Go to previous page...");

            // The old index is tested while the property is already decremented. From index 2 it
            // becomes 1 and page 1 is shown. From index 0 it drops to -1 and is reset to 0 without
            // a re-render.
            if (CurrentPageIndex-- > 0)
            {
                displayPage(CurrentPageIndex);
            }
            else
            {
                CurrentPageIndex = 0;
            }
        }

        /// <summary>
        /// Set whether the User is allowed to go back to the previous documentpage.
        /// </summary>
        public void CanGoToPreviousPage()
        {
            if (NumberOfDocumentPages.HasValue)
            {
                if (CurrentPageIndex > 0)
                {
                    _logger.LogInformation("Current page number larger than 0, be able to go to previous page...");
                    CanGoToPrevious = true;
                }
                else
                {
                    _logger.LogInformation("Reached first page of document, unable to go to previous page...");
                    CanGoToPrevious = false;
                }
            }
            else
            {
                CanGoToPrevious = false;
            }
        }

        private async Task onLoadingDocumentViewerAsync()
        {
            // Resetting to index 0 makes every load start on the first page, and PageNumber
            // becomes 1.
            CurrentPageIndex = 0;
            IsBusy = true;

            var progress = new Progress<double>(p =>
            {
                Progress = Convert.ToDouble(p);
            });

            // The type is read before the try block, so the catch handler below always has it for
            // picking the message.
            DocType = DocumentToOpen.FennozoDocTypeToOpen;
            try
            {
                // This must run first, because it sets the FennozoDocumentPath that is checked on
                // the next line.
                await getDocumentAsync();

                if (!string.IsNullOrWhiteSpace(_fennozoDocFunctions.FennozoDocumentPath) && _fileSystemService.FileExists(_fennozoDocFunctions.FennozoDocumentPath))
                {
                    _convertDocument = new ConvertDocument();
                    // Conversion runs on the thread pool to keep the UI responsive. Its result
                    // replaces the empty instance created just above.
                    _convertDocument = await Task.Run(() =>
                        _fennozoDocFunctions.ConvertPDFToConvertDocument(_fennozoDocFunctions.FennozoDocumentPath));

                    // The page count is set before displayPage runs, so the navigation flags are
                    // computed against the real count.
                    NumberOfDocumentPages = _convertDocument.Count();
                    ShowDocument = true;
                }
                else
                {
                    switch (DocType)
                    {
                        case FennozoDocType.LICENSE_AGREEMENT:
                            ErrorMessage = Resource.FAILED_TO_OPEN_LICENSE_AGREEMENT;
                            break;
                        case FennozoDocType.FAQ:
                            ErrorMessage = Resource.FAILED_TO_OPEN_FAQ;
                            break;
                        case FennozoDocType.PRIVACY_STATEMENT:
                            ErrorMessage = Resource.FAILED_TO_OPEN_PRIVACY_STATEMENT;
                            break;
                        default:
                            ErrorMessage = Resource.TITLE_DOCUMENT_VIEWER_UNABLE;
                            break;
                    }
                    // The document is hidden before throwing, so the view shows ErrorMessage
                    // instead of a stale page.
                    ShowDocument = false;

                    string exceptionMessage = string.Format(ExceptionStrings.FILE_NOT_FOUND, _fennozoDocFunctions.FennozoDocumentPath);
                    // Falls through to the catch below, which sets the same message again and
                    // rethrows to the command.
                    throw CRSException.Create((int)Errors.ONLOADINGDOCUMENTVIEWERASYNC_DOCUMENT_INVALIDOPERATION_EXCEPTION, exceptionMessage);
                }
                // Only reached on success. It renders index 0 and sets Previous to false. Next is
                // enabled only when there is more than one page.
                displayPage(CurrentPageIndex);
            }
            catch (CRSException)
            {
                // This also covers the unsupported-type exception from getDocumentAsync; that type
                // falls to the default message.
                switch (DocType)
                {
                    case FennozoDocType.LICENSE_AGREEMENT:
                        ErrorMessage = Resource.FAILED_TO_OPEN_LICENSE_AGREEMENT;
                        break;
                    case FennozoDocType.FAQ:
                        ErrorMessage = Resource.FAILED_TO_OPEN_FAQ;
                        break;
                    case FennozoDocType.PRIVACY_STATEMENT:
                        ErrorMessage = Resource.FAILED_TO_OPEN_PRIVACY_STATEMENT;
                        break;
                    default:
                        ErrorMessage = Resource.TITLE_DOCUMENT_VIEWER_UNABLE;
                        break;
                }
                throw;
            }
            finally
            {
                // Clears the busy state on success and on failure alike.
                IsBusy = false;
            }
        }

        private async Task getDocumentAsync()
        {
            // Download progress updates the Progress property. Progress<double> posts each report
            // to the synchronization context captured here.
            IProgress<double> progress = new Progress<double>(p =>
            {
                Progress = Convert.ToDouble(p);
            });

            // Check whether the DocType is one of the FennozoDocument Types and if so, properly do the
            // following steps.
            if ((DocType == FennozoDocType.FAQ) ||
                (DocType == FennozoDocType.LICENSE_AGREEMENT) ||
                (DocType == FennozoDocType.PRIVACY_STATEMENT))
            {
                // Resolves the document path and decides whether the file must first be
                // downloaded.
                await _fennozoDocFunctions.SetPathToDocumentAsync(DocType);

                if (_fennozoDocFunctions.DocumentNeedsToBeDownloaded)
                {
                    await _fennozoDocFunctions.DownloadDocumentAsync(_cts.Token, progress);
                    // Resolved a second time so the path reflects the freshly downloaded file
                    // before the caller checks that it exists.
                    await _fennozoDocFunctions.SetPathToDocumentAsync(DocType);
                }                
            }
            else
            {
                string exceptionMessage = string.Format(ExceptionStrings.INVALID_OPERATION_DOCTYPE, DocType);
                // The InvalidOperationException is wrapped in a CRSException, so the caller's
                // catch handles it like a missing file.
                throw CRSException.Create((int)Errors.GETDOCUMENTASYNC_DOCUMENTTYPE_INVALIDOPERATION_EXCEPTION,
                    new InvalidOperationException(exceptionMessage));
            }
        }

        /// <summary>
        /// Display the specified page and consider whether the user must be allowed to
        /// go further or back in the desirable direction.
        /// </summary>
        /// <param name="pageNumber"></param>
        private void displayPage(int pageNumber)
        {
            // The parameter is only logged; the image itself is taken from CurrentPageIndex.
            _logger.LogInformation($"Display pagenumber {pageNumber:d}...");

            if (_convertDocument != null)
            {
                // Invoke runs the assignment synchronously on the dispatcher of the calling
                // thread, so the new image is set before the flags are recomputed.
                Dispatcher.CurrentDispatcher.Invoke(
                    () => CurrentPageImage = _convertDocument.GetDocumentPage(CurrentPageIndex)
                );
            }

            // Both flags are refreshed after each page change, so the bound buttons always match
            // the current index.
            CanGoToPreviousPage();
            CanGoToNextPage();
        }
    }
}
