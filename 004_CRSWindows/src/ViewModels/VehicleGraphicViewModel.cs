/*
 * Drives the page that shows a vehicle's rescue sheet as an SVG and opens the PDF documents it
 * links to. The loading command checks the current vehicle's rescue-sheet authorization, then asks
 * the graphic service router for an SVG sized to the last known graphic dimensions and publishes
 * its URI through SvgSource; later size or orientation changes repeat that request once a first
 * load has succeeded. A pdf-host URI from the external action command resolves a document id to a
 * language-specific file, downloading it from Azure Blob Storage when the service is reachable and
 * otherwise using a copy in the temp folder. IsBusy, ShowProgressBar and ShowRescuesheet are
 * shared by both paths, and the vehicle file name stored by a successful SVG load forms part of
 * every PDF name.
 */
using System.IO;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using com.fennozo.CRS.Windows.HelperFunctions;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.GraphicService;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;
using com.fennozo.CRS.Windows.Services.Reachability;
using com.fennozo.CRS.Windows.Telemetry;
using Microsoft.Extensions.Logging;
using Sentry;

namespace com.fennozo.CRS.Windows.ViewModels;

/// <summary>
/// View model for the vehicle rescue sheet graphic.
/// </summary>
public class VehicleGraphicViewModel : ViewModelBase
{
    /// <summary>
    /// Error codes
    /// </summary>
    private enum Errors
    {
        /// <summary>
        /// Each value is given explicitly, so a code stays the same even if members are reordered
        /// or removed; the ones used below are cast to int and go into a CRSException, a log line
        /// or an error dialog.
        /// </summary>
        [Obsolete]
        GETMODELSPECIFICCRSFUELTYPESASYNC_LOADSUBSCRIPTIONINFO_FAILED = 38201,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_GENERATESVG_SVGENGINE_NOT_ALLOCATED = 38202,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_GENERATESVG_GENERATE_SVGSTRING_FAILED = 38203,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_GENERATESVG_SVGSTRING_EMPTY = 38204,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_REGENERATESVG_GENERATE_SVGSTRING_FAILED = 38205,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_REGENERATESVG_MPF_NOT_LOADED_EMPTY_SVGBUFFER = 38206,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_REGENERATESVG_SVGSTRING_EMPTY = 38207,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_SOURCE_FILE_NOT_FOUND = 38208,
        [Obsolete]
        VEHICLEGRAPHICVIEWMODEL_GENERATESVG_CAUSED_EXCEPTION = 38209,
        [Obsolete]
        WRITEVEHICLEOUTPUT_EMPTY_SVG_CONTENT = 38210,
        ONLOADINGVEHICLEGRAPHICASYNC_CAUSED_EXCEPTION = 38211,
        [Obsolete]
        GETMODELSPECIFICCRSFUELTYPESASYNC_CAUSED_EXCEPTION = 38212,
        [Obsolete]
        GETDATABASEVERSIONASYNC_CAUSED_EXCEPTION = 38213,
        [Obsolete]
        ONSELECTEDKBOPTIONCHANGED_KBDOCUMENT_NULL = 38214,
        [Obsolete]
        ONSELECTEDKBOPTIONCHANGED_GET_KBDOCUMENT_EXCEPTION = 38215,
        ONEXTERNALACTION_FILE_NOT_FOUND = 38216,
        ONEXTERNALACTION_FALLBACK_FILE_NOT_FOUND = 38217,
        TRYGETREMOTEPDF_DOWNLOAD_GENERAL_EXCEPTION = 38218,
        DISPLAYPDF_FILE_OPEN_GENERAL_EXCEPTION = 38219,
        DISPLAYONLINEPDF_FILE_OPEN_GENERAL_EXCEPTION = 38220,
        ONLOADINGVEHICLEGRAPHICASYNC_NOT_ALLOWED_IN_LICENSE = 38221,
        ISINLITEEDITION_LOADSUBSCRIPTIONINFO_FAILED = 38222
    }

    #region Member variables

    /// <summary>
    /// Every dependency is required: the constructor throws ArgumentNullException for any null
    /// argument, so the fields below are never null after construction.
    /// </summary>
    private readonly ILogger _logger;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly ICRSPreferenceService _preferenceService;
    private readonly IActivationHelperFunctions _activationHelperFunctions;
    private readonly ICRSVehicleFavouriteService _vehicleFavouriteService;
    private readonly ICRSMediatorService _crsMediatorService;
    private readonly IFileSystemService _fileSystemService;
    private readonly INotificationDialogService _notificationDialogService;
    private readonly ICheckFennozoServiceReachabilityBusinessService _checkFennozoServiceReachabilityBusinessService;
    private readonly INetworkStatusHelperFunctions _networkStatusHelperFunctions;
    private readonly IGraphicServiceRouter _graphicService;
    private readonly ICrsTelemetry _telemetry;

    /// <summary>
    /// Starts as landscape, so a first measurement with width at least equal to height is not seen
    /// as a change and does not trigger a reload.
    /// </summary>
    private VisualStateDisplay _currentVisualState = VisualStateDisplay.FULLSCREEN_LANDSCAPE;

    private string _status = string.Empty;

    private double _graphicWidth;
    private double _graphicHeight;
    /// <summary>
    /// Set to true only after LoadSVG succeeds and never cleared here; until then, resize and
    /// orientation changes only record the new size and do not request an SVG.
    /// </summary>
    private bool _mpfLoaded = false;

    /// <summary>
    /// Routes progress text from the graphic service into Status; Progress&lt;T&gt; raises
    /// ProgressChanged on the synchronization context captured when it is constructed, if there is
    /// one.
    /// </summary>
    private Progress<string> _progressStatus;
    /// <summary>
    /// Guards CheckVisualStateAsync against starting again while it is still running; it is
    /// volatile because it is read and written across awaits.
    /// </summary>
    private volatile bool _isSizeChanging = false;

    private string _svgSource;

    private bool _showRescuesheet;
    private bool _showProgressBar;
    private bool _isBusy;

    #endregion Member variables

    #region Constructors

    ///<summary>
    /// Constructor
    /// </summary>
    public VehicleGraphicViewModel(
        ILogger<VehicleGraphicViewModel> logger,
        IDeviceHelperFunctions deviceHelperFunctions,
        ICRSPreferenceService preferenceService,
        IActivationHelperFunctions activationFunctions,
        ICRSVehicleFavouriteService vehicleFavouriteService,
        ICRSMediatorService crsMediatorService,
        IFileSystemService fileSystemService,
        INotificationDialogService notificationDialogService,
        ICheckFennozoServiceReachabilityBusinessService checkFennozoServiceReachabilityBusinessService,
        INetworkStatusHelperFunctions networkStatusHelperFunctions,
        IGraphicServiceRouter graphicService,
        ICrsTelemetry telemetry
    )
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _deviceHelperFunctions =
            deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _preferenceService =
            preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        _activationHelperFunctions = activationFunctions ??
                                     throw new ArgumentNullException(nameof(activationFunctions));
        _vehicleFavouriteService = vehicleFavouriteService ??
                                   throw new ArgumentNullException(
                                       nameof(vehicleFavouriteService));
        _crsMediatorService =
            crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
        _fileSystemService =
            fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        _notificationDialogService = notificationDialogService ??
                                     throw new ArgumentNullException(
                                         nameof(notificationDialogService));
        _checkFennozoServiceReachabilityBusinessService =
            checkFennozoServiceReachabilityBusinessService ??
            throw new ArgumentNullException(nameof(checkFennozoServiceReachabilityBusinessService));
        _networkStatusHelperFunctions = networkStatusHelperFunctions ?? throw new ArgumentNullException(nameof(networkStatusHelperFunctions));

        _graphicService = graphicService ?? throw new ArgumentNullException(nameof(graphicService));
        _telemetry = telemetry ?? throw new ArgumentNullException(nameof(telemetry));

        // The async lambdas become async void delegates, so an exception from
        // OnLoadingVehicleGraphicAsync or OnExternalAction is raised on the caller's
        // synchronization context instead of being returned to the command.
        LoadingCommand = new RelayCommand(async () =>
            await OnLoadingVehicleGraphicAsync()
        );
        HomeCommand = new RelayCommand(OnHomeButtonPressed);

        UnloadedCommand = new RelayCommand(OnDisappearing);
        
        ExternalActionCommand = new RelayCommand<Uri>(async (uri) => await OnExternalAction(uri));
        
        _progressStatus = new Progress<string>();
        _progressStatus.ProgressChanged += (o, report) => { Status = report; };
        
        // Puts the view into its loading state (blank source, progress bar shown) before any SVG
        // is requested.
        ShowLoadingScreen();
        _graphicService = graphicService;
        
    }

    /// <summary>
    /// Hides the sheet when the view is unloaded, so an old graphic is not visible when the page is
    /// shown again before the next load.
    /// </summary>
    private void OnDisappearing()
    {
        ShowRescuesheet = false;
    }
    #region Properties

    public string SvgSource
    {
        get => _svgSource;
        set => Set(ref _svgSource, value);
    }
    
    public bool ShowRescuesheet
    {
        get { return _showRescuesheet; }
        set
        {
            // ShowRescuesheet and ShowProgressBar exclude each other: setting either to true first
            // clears the other. Only true triggers the cross-assignment, so setting the other to
            // false does not recurse.
            if (value == true)
                ShowProgressBar = false;
            Set(ref _showRescuesheet, value);
        }
    }
    
    public bool ShowProgressBar
    {
        get { return _showProgressBar; }
        set
        {
            if (value == true)
                ShowRescuesheet = false;
            Set(ref _showProgressBar, value);
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            // Only real changes are published. The messenger receives the old and new values
            // before the field is updated, and after that the normal PropertyChanged event is
            // raised.
            if (value != _isBusy)
            {
                MessengerInstance.Send(
                    new GalaSoft.MvvmLight.Messaging.PropertyChangedMessage<bool>(
                        _isBusy,
                        value,
                        nameof(IsBusy)));

                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }
    }

    public string Status
    {
        get => _status;
        set => Set(ref _status, value);
    }

    /// <summary>
    /// Same temp folder that holds the local PDF copies built by GetLocalPdfFilePath.
    /// </summary>
    public string WebViewUserDataFolderPath => _deviceHelperFunctions.GetTempFolderPath();

    #endregion Properties

    #region Commands

    public RelayCommand LoadingCommand { get; }
    
    public RelayCommand UnloadedCommand { get; }
    
    public RelayCommand HomeCommand { get; }

    public RelayCommand<Uri> ExternalActionCommand { get; }

    #endregion Commands

    #endregion Constructors

    #region Public methods

    /// <summary>
    /// Applies the selected visual state. Very vital in setting up the graphics
    /// so it will be displayed according to device contexts like orientation...
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public Task InitGraphicPageVisualStateAsync(double width, double height)
    {
        _logger.LogTrace("Executing VehicleGraphicViewModel::InitGraphicPageVisualStateAsync");
        _logger.LogInformation("{methodName}:: width = {width}, height = {height}", nameof(InitGraphicPageVisualStateAsync), width, height);
        
        // Non-positive sizes, such as those from a view that has not been measured yet, are
        // ignored and keep the last stored dimensions.
        if (width > 0 && height > 0 )
        {
            _graphicWidth = width;
            _graphicHeight = height;

            // While a check is already running, the new size is stored but no second check starts;
            // the running check reads the fields later, when DetermineVisualState runs.
            if (!_isSizeChanging)
                return CheckVisualStateAsync();
        }
        return Task.CompletedTask;
    }

    private async Task CheckVisualStateAsync()
    {
        _logger.LogTrace("Executing VehicleGraphicViewModel::CheckVisualStateAsync");
        // The flag is set before the await, so calls to InitGraphicPageVisualStateAsync made while
        // LoadSVG is running update the size without starting another check.
        _isSizeChanging = true;
        var newVisualState = DetermineVisualState();
        if (!newVisualState.Equals(_currentVisualState))
        {
            _logger.LogInformation($"{nameof(CheckVisualStateAsync)}:: New visual state detected");
            _currentVisualState = newVisualState;
            // A new orientation reloads the SVG only when a first load has succeeded and no other
            // load is busy; otherwise only the stored state changes.
            if (_mpfLoaded && !IsBusy)
            {
                IsBusy = true;
                //reset status so loading shows
                ShowLoadingScreen();
                await LoadSVG(_progressStatus);
            }
        }
        _isSizeChanging = false;
        // Both flags are cleared on every exit path, whether or not a reload happened.
        IsBusy = false;
    }

    public async Task OnGraphicResizeAsync(double width, double height, CancellationToken token)
    {
        _logger.LogTrace("Executing VehicleGraphicViewModel::OnGraphicResizeAsync");
        // Reloads only after a first successful load, only when width or height actually changed,
        // and only if the token is not cancelled at entry. The token is not passed on, so
        // cancelling it does not stop a load that has already started.
        if (_mpfLoaded && (_graphicWidth != width || _graphicHeight != height) && !token.IsCancellationRequested)
        {
            _logger.LogInformation($"{nameof(OnGraphicResizeAsync)}:: Resize detected");
            IsBusy = true;
            ShowLoadingScreen();
                    
            // The new size is stored before LoadSVG so that the request uses it; for example,
            // 1280x720 becoming 720x1280 sends Dimensions(1280, 720), with height first.
            _graphicWidth = width;
            _graphicHeight = height;
            await LoadSVG(_progressStatus);
            IsBusy = false;
        }
    }

    /// <summary>
    /// Determines the visual state that will be applied.
    /// </summary>
    /// <returns>The visual state to be display.</returns>
    private VisualStateDisplay DetermineVisualState()
    {
        _logger.LogTrace("Executing VehicleGraphicViewModel::DetermineVisualState");
        VisualStateDisplay determinedVisualState = VisualStateDisplay.FULLSCREEN_LANDSCAPE;

        // With no valid size, landscape is the default. For example, 800 wide by 1200 high gives
        // portrait, while 1200x800 and 1000x1000 both give landscape, because equal sides are not
        // narrow.
        if (_graphicWidth > 0 && _graphicHeight > 0)
        {
            if (_graphicWidth < _graphicHeight)
            {
                //Narrow screen (height longer than width).
                determinedVisualState = VisualStateDisplay.FULLSCREEN_PORTRAIT;
            }
        }
        return determinedVisualState;
    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// Load svg and process the results or exception
    /// </summary>
    private async Task OnLoadingVehicleGraphicAsync()
    {
        _logger.LogTrace("Executing VehicleGraphicViewModel::OnLoadingVehicleGraphicAsync");
        
        // The authorization check sits outside the try block, so the license CRSException reaches
        // the caller as it is and IsBusy is left unchanged.
        if (!Models.CRSVehicle.Instance.IsAuthorizedForRescueSheet)
        {
            var message = Resource.VEHICLE_UNAVAILABLE_IN_CURRENT_LICENSE;
            _logger.LogWarning("Loading of Vehicle graphic stopped because vehicle is not available in a lite license.");
            throw CRSException.Create((int)Errors.ONLOADINGVEHICLEGRAPHICASYNC_NOT_ALLOWED_IN_LICENSE, message);
        }
        
        try
        {
            IsBusy = true;
            _logger.LogInformation(
                "{methodName}:: New vehicle graphic (rec_id {recid}), re-allocate",
                nameof(OnLoadingVehicleGraphicAsync),
                Models.CRSVehicle.Instance.ModelRecId);

            ShowLoadingScreen();

            // Preferences are loaded before the SVG request, and CRSPreferences.DatabaseSource is
            // read for telemetry afterwards.
            _preferenceService.Load();
            // Telemetry records a view only when LoadSVG reports success; an IOException or other
            // swallowed failure returns false and records nothing.
            if (await LoadSVG(_progressStatus))
            {
                _telemetry.RescueSheetViewed(_preferenceService.CRSPreferences.DatabaseSource);
            }

            if (!_mpfLoaded)
            {
                _logger.LogError("Loading MPF file failed");
            }
        }
        catch (CRSException)
        {
            // CRSExceptions, including those rethrown by LoadSVG, pass through unchanged; any
            // other exception is wrapped with its own error code.
            throw;
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.ONLOADINGVEHICLEGRAPHICASYNC_CAUSED_EXCEPTION, e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void ShowLoadingScreen()
    {
        // about:blank clears the web view so the previous graphic is not shown while the new one
        // is generated.
        SvgSource = "about:blank";
        ShowRescuesheet = false;
        ShowProgressBar = true;
    }

    private async Task<bool> LoadSVG(IProgress<string> progressStatus)
    {
        try
        {
            IsBusy = true;
            ShowProgressBar = true;
            
            // Dimensions receives height first and width second. Registration metadata is sent
            // only when VehicleRegInfo is present and is null otherwise. If the Convert.ToInt32
            // conversion of ModelRecId throws, the general catch below handles it.
            SvgLink svgLink =
                await _graphicService.GetSvg(
                    Convert.ToInt32(Models.CRSVehicle.Instance.ModelRecId),
                    new Dimensions(
                        _graphicHeight,
                        _graphicWidth),
                    Models.CRSVehicle.Instance?.VehicleRegInfo == null
                        ? null
                        : new SvgMetaData(
                            Models.CRSVehicle.Instance.VehicleRegInfo.RegNr,
                            Models.CRSVehicle.Instance.VehicleRegInfo.FuelType,
                            Models.CRSVehicle.Instance.VehicleRegInfo.WeightInKg,
                            Models.CRSVehicle.Instance.VehicleRegInfo.VehicleGraphicUpdVersion),
                    progressStatus,
                    CancellationToken.None);
            // The view loads the SVG from the URI's original string, and the returned vehicle file
            // name is stored on the shared vehicle, where every later PDF file name is built from
            // it.
            SvgSource = svgLink.Uri.OriginalString;
            Models.CRSVehicle.Instance.VehicleFileName = svgLink.VehicleFileName;
            HideProgressBar();
            _mpfLoaded = true;
            return true;
        }
        catch (IOException)
        {
            HideProgressBar();
            return false;
        }
        catch (CRSException)
        {
            // CRSExceptions send "GoBack" to the mediator and then propagate; every other
            // exception also sends "GoBack" but only returns false.
            _crsMediatorService.Notify("GoBack");
            throw;
        }
        catch (Exception)
        {
            _crsMediatorService.Notify("GoBack");
            return false;
        }
        finally
        {
            // On success and on the IOException path ShowRescuesheet is already true, so clearing
            // the progress bar here does not hide the sheet; on the other paths both flags end up
            // false.
            IsBusy = false;
            ShowProgressBar = false;
        }
    }

    private void OnHomeButtonPressed()
    {
        _crsMediatorService.Notify("GoToMainMenu");
    }

    private void HideProgressBar()
    {
        // Clears IsBusy as well, so calling this in the middle of an operation also releases the
        // busy guard in OnExternalAction.
        IsBusy = false;
        ShowRescuesheet = true;
        ShowProgressBar = false;
    }
    
    /// <summary>
    ///  Create the PDF filename for the given subdocument and language.
    ///  ID_LANGUAGECODE.pdf where ID is the MEC ID.
    /// </summary>
    /// <param name="id">Document ID (contains MEC ID for video and PDF documents).</param>
    /// <param name="useDefaultLocale"></param>
    /// <returns> KB filename </returns>
    private string GetPdfFileName(string id, bool useDefaultLocale = false)
    {
        // The vehicle language is upper-cased and the fallback is fixed; for example, id "123"
        // with language "deu" gives "123_DEU.pdf", and with a null language or useDefaultLocale it
        // gives "123_ENU.pdf".
        const string defaultLocale = "ENU";
        var localeToUse = Models.CRSVehicle.Instance.VehicleLanguageCode?.ToUpperInvariant() ?? defaultLocale;
        return useDefaultLocale ? $"{id}_{defaultLocale}.pdf" : $"{id}_{localeToUse}.pdf";
    }
    /// <summary>
    ///  Returns the local file name for the given subdocument and language.
    ///  (fileName without extension)_id_languageCode.pdf
    /// </summary>
    /// <param name="id">Document ID (contains MEC ID for video and PDF documents).</param>
    /// <param name="useDefaultLocale"></param>
    /// <returns> local KB filename </returns>
    private string GetLocalPdfFileName(string id, bool useDefaultLocale = false)
    {
        // Depends on VehicleFileName, which is set by a successful SVG load; for example, "car"
        // with "123_DEU.pdf" gives "car_123_DEU.pdf".
        return $"{Models.CRSVehicle.Instance.VehicleFileName}_{GetPdfFileName(id, useDefaultLocale)}";
    }
    
    /// <summary>
    ///  Returns the absolute path for the local file for the given subdocument and language. 
    ///  (srcDir)(fileName without extension)_id_languageCode.pdf
    /// </summary>
    /// <param name="id">Document ID (contains MEC ID for video and PDF documents).</param>
    /// <param name="useDefaultLocale"></param>
    /// <returns> local KB filename </returns>
    private string GetLocalPdfFilePath(string id, bool useDefaultLocale = false)
    {
        // Local copies are kept flat in the device temp folder, and the name alone tells languages
        // and vehicles apart.
        return Path.Combine(_deviceHelperFunctions.GetTempFolderPath(), GetLocalPdfFileName(id, useDefaultLocale));
    }
    
    /// <summary>
    /// Creates the PDF filename, and prepend the file path for the given subdocument and language.
    /// (fileName without extension)/ID_LANGUAGECODE.pdf
    /// </summary>
    /// <param name="id">Document ID (contains MEC ID for video and PDF documents).</param>
    /// <param name="useDefaultLocale"></param>
    /// <returns> KB filename </returns>
    private string GetAzurePdfFileName(string id, bool useDefaultLocale = false)
    {
        // Uses "/" to place the file under a folder named after the vehicle in the blob container;
        // for example, "car/123_DEU.pdf".
        return $"{Models.CRSVehicle.Instance.VehicleFileName}/{GetPdfFileName(id, useDefaultLocale)}";
    }

    private async Task OnExternalAction(Uri uri)
    {
        _logger.LogTrace("{methodName}:: Got a pdf load request with host \"{host}\" and query string \"{query}\".",
                         nameof(OnExternalAction), uri.Host, uri.Query);
        
        // Only URIs whose host is "pdf" are handled; every other external action is ignored.
        if(uri.Host != "pdf")
            return;
        
        // A request that arrives while any operation is busy, including an SVG load, is dropped
        // rather than queued.
        if(IsBusy)
            return;
        IsBusy = true;
        ShowProgressBar = true;
        try
        {
            // The id comes from the query string; for example, "?id=42" gives "42" after trimming.
            // A missing or blank id is logged and ends the request, and the finally block still
            // hides the progress bar.
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
            string? id = query["id"]?.Trim();
            
            
            if (string.IsNullOrEmpty(id))
            {
                _logger.LogError("{methodName}:: PDF id is empty", nameof(OnExternalAction));
                return;
            }
            
            // The device counts as offline if the network reports UNAVAILABLE or if the
            // reachability check fails; the service check runs only when the network looks
            // available.
            bool hasNoInternet = _networkStatusHelperFunctions.InternetAvailable == InternetAvailability.UNAVAILABLE;
            if (!hasNoInternet) hasNoInternet = !await _checkFennozoServiceReachabilityBusinessService.ExecuteAsync(
                "Subscription service");
            if (hasNoInternet) // no internet connection
            {
                // When offline, a stored copy is used if one exists, first in the vehicle language
                // and then in the default language; otherwise a dialog says that an internet
                // connection is needed.
                if (TryGetLocalPdfLocation(id, out var localPdfLocation))
                {
                    DisplayPdf(localPdfLocation);
                    return;
                }
                HideProgressBar();
                _notificationDialogService.ShowDialog(Resource.NO_INTERNET_CONNECTION,
                    Resource.INTERNET_CONNECTION_IS_REQUIRED + Environment.NewLine
                    + Resource.ESTABLISH_INTERNET_CONNECTION, 
                    true, false, true, false);
                return;
            }

            await DisplayOnlinePdfAsync(id);
        }
        finally
        {
            // Runs on every exit, including early returns, so IsBusy is cleared and the rescue
            // sheet is shown again even after an error dialog.
            HideProgressBar();
        }
    }

    private bool TryGetLocalPdfLocation(string id, out string localPdfLocation)
    {
        _logger.LogInformation($"{nameof(TryGetLocalPdfLocation)}:: Locating local stored pdf for {id}.");
        // The vehicle language is checked before the default-language copy. On failure the out
        // value is string.Empty, never null.
        if (_fileSystemService.FileExists(GetLocalPdfFilePath(id)))
        {
            // show local copy
            localPdfLocation = GetLocalPdfFilePath(id);
            _logger.LogInformation($"{nameof(TryGetLocalPdfLocation)}:: Found locally stored pdf {localPdfLocation}");
            return true;
        }
        
        if (_fileSystemService.FileExists(GetLocalPdfFilePath(id, useDefaultLocale: true)))
        { // fallback language
            localPdfLocation = GetLocalPdfFilePath(id, useDefaultLocale: true);
            _logger.LogInformation($"{nameof(TryGetLocalPdfLocation)}:: Found locally stored fallback pdf {localPdfLocation}");
            return true;
        }
        _logger.LogWarning($"{nameof(TryGetLocalPdfLocation)}:: No local pdfs found for {id}");
        localPdfLocation = string.Empty;
        return false;
    }

    private async Task DisplayOnlinePdfAsync(string id)
    {
        _logger.LogInformation($"{nameof(DisplayOnlinePdfAsync)}:: Try retrieving and displaying pdf for {id}.");
        string localFilePath = string.Empty;
        
        // Tries the vehicle language and then the default language remotely; each successful try
        // leaves a current file at the matching local path, and that path is then opened.
        if (await TryDownloadRemotePdfAsync(GetAzurePdfFileName(id), GetLocalPdfFilePath(id)))
        {
            _logger.LogInformation($"{nameof(DisplayOnlinePdfAsync)}:: PDF available locally at {localFilePath}.");
            DisplayPdf(GetLocalPdfFilePath(id));
        }
        else if (await TryDownloadRemotePdfAsync(GetAzurePdfFileName(id, useDefaultLocale: true), GetLocalPdfFilePath(id, useDefaultLocale: true)))
        {
            _logger.LogInformation($"{nameof(DisplayOnlinePdfAsync)}:: Fallback PDF available locally at {localFilePath}.");
            DisplayPdf(GetLocalPdfFilePath(id, useDefaultLocale: true));
        }
        else
        {
            _logger.LogInformation($"{nameof(DisplayOnlinePdfAsync)}:: Failed to retrieve/verify pdf from server, checking locally.");
            // When neither remote try succeeds, for example because the blob is missing or the
            // download failed, an older local copy in either language is used before the error
            // dialog is shown.
            if (TryGetLocalPdfLocation(id, out var localPdfLocation))
            {
                _logger.LogInformation($"{nameof(DisplayOnlinePdfAsync)}:: Found local PDF, displaying {localPdfLocation}");
                DisplayPdf(localPdfLocation);
            }
            else
            {
                HideProgressBar();
                
                var errorCode = (int)Errors.DISPLAYONLINEPDF_FILE_OPEN_GENERAL_EXCEPTION;
                _logger.LogError($"{nameof(DisplayOnlinePdfAsync)}:: failed to download/open PDF for {id}, errorcode is {errorCode}");
                _notificationDialogService.ShowDialog(
                    Resource.AN_ERROR_OCCURRED,
                    $"{Resource.AN_ERROR_OCCURRED}{Environment.NewLine}{Resource.THE_ERROR_CODE_IS} {errorCode}.{Environment.NewLine}{Environment.NewLine}{Resource.CONTACT_SOLMEVEL_FOR_SUPPORT}",
                    true, false, true, false);
            }
        }
    }

    /// <summary>
    /// Attempts to download the PDF from Azure using the most recent version of vehicle content.
    /// </summary>
    /// <param name="remoteFileName">File path on Azure Blobstore</param>
    /// <param name="destinationFileName">File path on local system.</param>
    /// <returns></returns>
    private async Task<bool> TryDownloadRemotePdfAsync(string remoteFileName, string destinationFileName)
    {
        try
        {
            _logger.LogInformation($"{nameof(TryDownloadRemotePdfAsync)}:: Creating azure storage objects.");
            
            // The connection string and container are read from freshly loaded preferences on
            // every call; if they are missing or invalid, the client throws and the catch below
            // returns false.
            CRSPreferences crsPreferences = _preferenceService.Load();
            string connectionString = crsPreferences.ExternalGraphicContentConnectionString;
            string containerName = crsPreferences.ExternalGraphicContentContainer;

            var blobClient = new Azure.Storage.Blobs.BlobContainerClient(connectionString, containerName).GetBlobClient(remoteFileName);
            
            _logger.LogInformation($"{nameof(TryDownloadRemotePdfAsync)}:: Checking if blob {remoteFileName} exists.");
            if (!await blobClient.ExistsAsync())
            {
                _logger.LogInformation(
                    $"{nameof(TryDownloadRemotePdfAsync)}:: blob {remoteFileName} does not exist, returning false");
                return false;
            }

            // The local checksum is compared with the blob's ContentHash, which Azure Blob Storage
            // fills with the MD5 of the content when it is set at upload; a match together with an
            // existing file skips the download.
            var localPdfMd5      = _fileSystemService.GetMD5Checksum(destinationFileName);
            
            var remotePdfMd5     = (await blobClient.GetPropertiesAsync()).Value.ContentHash;
            if (_fileSystemService.FileExists(destinationFileName)
                && localPdfMd5.SequenceEqual(remotePdfMd5))
            {
                _logger.LogInformation(
                    $"{nameof(TryDownloadRemotePdfAsync)}:: pdf {remoteFileName} found locally with equal hash, returning true");
                return true; // local pdf is latest
            }
            
            _logger.LogInformation($"{nameof(TryDownloadRemotePdfAsync)}:: Downloading blob {remoteFileName} to {destinationFileName}.");
            // Writes the blob to the destination path, replacing an outdated local copy of the
            // same name.
            await blobClient.DownloadToAsync(destinationFileName);
            return true;
        }
        catch (Exception e)
        {
            // Any failure, from configuration to network to file access, becomes false so that the
            // caller can try the fallback language or a local copy.
            _logger.LogError(e, $"{nameof(TryDownloadRemotePdfAsync)}:: Error downloading PDF file {remoteFileName}. Errorcode: {(int)Errors.TRYGETREMOTEPDF_DOWNLOAD_GENERAL_EXCEPTION}");
            return false;
        }
    }

    private void DisplayPdf(string filePath)
    {
        _logger.LogInformation($"{nameof(DisplayPdf)}:: start display of {filePath}");
        try
        {
            // UseShellExecute makes Windows open the file with the application associated with
            // .pdf files, rather than starting the file as a program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
            {
                UseShellExecute = true,
                FileName = filePath,
            });
        }
        catch(Exception e)
        {
            // A launch failure, such as having no associated viewer, hides the progress bar and
            // shows a dialog with the error code instead of throwing.
            HideProgressBar();
                    
            var errorCode = (int)Errors.DISPLAYPDF_FILE_OPEN_GENERAL_EXCEPTION;
            _logger.LogError(e, $"{nameof(DisplayPdf)}:: Error launching viewer for PDF file. Errorcode: {errorCode}");
            _notificationDialogService.ShowDialog(
                Resource.AN_ERROR_OCCURRED,
                $"{Resource.AN_ERROR_OCCURRED}{Environment.NewLine}{Resource.THE_ERROR_CODE_IS} {errorCode}.{Environment.NewLine}{Environment.NewLine}{Resource.CONTACT_SOLMEVEL_FOR_SUPPORT}",
                true, false, true, false);
        }
    }

    #endregion Private methods
}
