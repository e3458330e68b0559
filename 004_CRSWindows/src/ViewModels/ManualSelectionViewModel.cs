/*
 * Runs a step-by-step manual vehicle selection. Each chosen make, model, model info, extra model
 * info, body style, body style info, rooftop type and model year is stored on the shared
 * CRSVehicle.Instance, and each choice narrows the next list fetched from the data access router.
 * Loading, item taps and breadcrumb taps all lead into updateSelection, which moves
 * _selectionLevel on by one, fills _completeVehicleList for the new level, and keeps looping past
 * levels it can decide by itself. The view binds to FilteredVehicleList, which is either the
 * complete list itself or a filtered copy rebuilt whenever SearchFilter changes. Once every level
 * is passed and the vehicle record is found, a mediator notification moves on to the vehicle
 * graphics, and IsBusy keeps taps from overlapping a running update.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Telemetry;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Views.Controls;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSGlobals.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.ViewModels
{
    /// <summary>
    /// Only the current step is kept here in _selectionLevel; the rest of the selection state lives
    /// in CRSVehicle.Instance, so values set there before LoadingCommand runs, such as
    /// IsSearchRequest or a stored make, change where the flow starts.
    /// </summary>
    public class ManualSelectionViewModel : ViewModelBase
    {
        private readonly ILogger _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly ICRSMediatorService _crsMediatorService;
        private readonly IDataAccessServiceRouter _dataAccessSerivce;
        /// <summary>
        /// Wraps the final vehicle fetch in TrackVehicleAsync, tagged with the make-model lookup
        /// method.
        /// </summary>
        private readonly VehicleLookupRecorder _lookups;

        /// <summary>
        /// On entry to updateSelection this is treated as the last finished level: it is passed to
        /// ReInitCRSVehicle and then raised by one, so after the call it names the level whose list
        /// is on screen.
        /// </summary>
        private SelectionLevel _selectionLevel;
        /// <summary>
        /// Master list for the current level; updateSelection clears and refills it in place, so
        /// anything bound to this same instance sees the changes.
        /// </summary>
        private ObservableCollection<ManualSelectionItem> _completeVehicleList;
        /// <summary>
        /// Either the same instance as _completeVehicleList or a filtered copy of it; it is
        /// replaced only through FilteredVehicleList so the view gets notified.
        /// </summary>
        private ObservableCollection<ManualSelectionItem> _filteredVehicleList;
        private CRSPreferences _preference;
        private string _searchFilter;
        private string _searchPlaceholder;
        private string _bcMake;
        private string _bcModel;
        private string _bcModelInfo;
        private string _bcExtraModelInfo;
        private string _bcBodyStyle;
        private string _bcBodyStyleInfo;
        private string _bcRooftopType;
        /// <summary>
        /// Lower-case language abbreviation chosen in LoadingDataAsync; it starts as the
        /// lower-cased ENU fallback.
        /// </summary>
        private string _lngAbbr = "ENU".ToLower();
        private bool _isBusy;
        private bool _searchFilterIsVisible;

        /// <summary>
        /// Codes passed to CRSException.Create: 15001 when the final vehicle lookup returns null,
        /// 15002 when wrapping any failure of a breadcrumb tap.
        /// </summary>
        private enum Errors
        { 
            MANUALSELECTIONVIEWMODEL_UPDATESELECTION_IS_INVALID_RESULT_QTY = 15001,
            MANUALSELECTIONVIEWMODEL_ONBREADCRUMBTAPPED_EXCEPTION = 15002
        }

        public ObservableCollection<ManualSelectionItem> FilteredVehicleList
        {
            get { return _filteredVehicleList; }
            set
            {
                // Set raises PropertyChanged only when the reference changes; replacing the
                // collection is how a new filter result reaches the view.
                Set(ref _filteredVehicleList , value);
            }
        }
        
        public CRSPreferences Preferences
        {
            get { return _preference; }
            set
            {
                // Notifies only when a different object is assigned; changing members of the same
                // object, such as the temporary QuickSelect toggle in onBreadCrumbTapped, raises
                // nothing here.
                if (value != this._preference)
                {
                    _preference = value;
                    RaisePropertyChanged(nameof(Preferences));
                }
            }
        }
        
        public string SearchFilter
        {
            get { return _searchFilter; }
            set
            {
                if (value != _searchFilter)
                {
                    _searchFilter = value;
                    RaisePropertyChanged(nameof(SearchFilter));
                    // Every change of the text rebuilds the filtered list, including the reset to
                    // an empty string in ShowCompleteVehicleList.
                    UpdateFilteredSelectionList();
                }
            }
        }

        public string SearchPlaceholder
        {
            get
            {
                return _searchPlaceholder;
            }
            set
            {
                if (value != _searchPlaceholder)
                {
                    _searchPlaceholder = value;
                    RaisePropertyChanged(nameof(SearchPlaceholder));
                }
            }
        }
        
        /// <summary>
        /// Breadcrumb texts, copied from the parts stored in CRSVehicle.Instance by
        /// updateBreadCrumbs; each is null while its part is unset.
        /// </summary>
        public string BC_Make { get { return _bcMake; } set { if (value != _bcMake) { _bcMake = value; RaisePropertyChanged(nameof(BC_Make)); } } }
        public string BC_Model { get { return _bcModel; } set { if (value != _bcModel) { _bcModel = value; RaisePropertyChanged(nameof(BC_Model)); } } }
        public string BC_ModelInfo { get { return _bcModelInfo; } set { if (value != _bcModelInfo) { _bcModelInfo = value; RaisePropertyChanged(nameof(BC_ModelInfo)); } } }
        public string BC_ExtraModelInfo { get { return _bcExtraModelInfo; } set { if (value != _bcExtraModelInfo) { _bcExtraModelInfo = value; RaisePropertyChanged(nameof(BC_ExtraModelInfo)); } } }
        public string BC_BodyStyle { get { return _bcBodyStyle; } set { if (value != _bcBodyStyle) { _bcBodyStyle = value; RaisePropertyChanged(nameof(BC_BodyStyle)); } } }
        public string BC_BodyStyleInfo { get { return _bcBodyStyleInfo; } set { if (value != _bcBodyStyleInfo) { _bcBodyStyleInfo = value; RaisePropertyChanged(nameof(BC_BodyStyleInfo)); } } }
        public string BC_RooftopType { get { return _bcRooftopType; } set { if (value != _bcRooftopType) { _bcRooftopType = value; RaisePropertyChanged(nameof(BC_RooftopType)); } } }

        /// <summary>
        /// Guard shared by both tap handlers and canExcute: a tap that arrives while an update runs
        /// is dropped.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                }
            }
        }

        public bool SearchFilterIsVisible
        {
            get
            {
                return _searchFilterIsVisible;
            }
            set
            {
                if (value != _searchFilterIsVisible)
                {
                    _searchFilterIsVisible = value;
                    RaisePropertyChanged(nameof(SearchFilterIsVisible));
                }
            }
        }

        public RelayCommand GoToMainMenu { get; set; }
        public RelayCommand LoadingCommand { get; set; }
        public RelayCommand<ManualSelectionItem> SelectedItemCommand { get; set; }
        /// <summary>
        /// The parameter is expected to be a string naming a SelectionLevel member; anything else
        /// restarts the selection at SELECTIONLEVEL_DEFAULT.
        /// </summary>
        public RelayCommand<object> BreadCrumbCommand { get; private set; }
        /// <summary>
        /// Get-only, assigned once in the constructor.
        /// </summary>
        public RelayCommand ResetSearchFilterCommand
        {
            get;
        }

        public ManualSelectionViewModel(
            ILogger<ManualSelectionViewModel> logger,
            ICRSPreferenceService preferenceService,
            ICRSMediatorService crsMediatorService, 
            IDataAccessServiceRouter dataAccessService,
            VehicleLookupRecorder lookups)
        {
            // Every dependency is required; a null one makes construction fail at once rather than
            // at the first command.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            _dataAccessSerivce = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
            _lookups = lookups ?? throw new ArgumentNullException(nameof(lookups));

            // The async lambdas run as fire-and-forget handlers, so the command returns before the
            // data has loaded.
            LoadingCommand = new RelayCommand(async () => await LoadingDataAsync());
            // canExcute makes the command report itself not executable while IsBusy is set;
            // onItemTapped checks IsBusy again on its own.
            SelectedItemCommand = new RelayCommand<ManualSelectionItem>(async (arg) => await onItemTapped(arg), canExcute);
            BreadCrumbCommand = new RelayCommand<object>(onBreadCrumbTapped);
            ResetSearchFilterCommand = new RelayCommand(() => ShowCompleteVehicleList());

            _completeVehicleList = new ObservableCollection<ManualSelectionItem>();
            // Because both fields start as the same instance, items added later to the complete
            // list show up directly, without any filtering step.
            _filteredVehicleList = _completeVehicleList;
            // updateSelection adds one to this before fetching, so the first list shown is the one
            // for the level numbered right after DEFAULT.
            _selectionLevel = SelectionLevel.SELECTIONLEVEL_DEFAULT;
            GoToMainMenu = new RelayCommand(() => navigateToMainMenu());
        }

        /// <summary>
        /// Only the busy state matters; the item itself is not inspected here, and onItemTapped is
        /// where a null item is ignored.
        /// </summary>
        private bool canExcute(ManualSelectionItem arg)
        {
            return (!_isBusy);
        }

        /// <summary>
        /// Runs when the page loads. It reloads preferences, resets the selection when no make is
        /// stored yet, and then calls updateSelection with auto-navigation suppressed, so reaching
        /// the end during a load does not jump to the graphics.
        /// </summary>
        private async Task LoadingDataAsync()
        {
            Preferences = _preferenceService.Load();
            SearchFilterIsVisible = Preferences.ManualSelectionSearchFieldEnabled;

            // With a make already stored, the list and the level are kept and loading resumes from
            // the stored level; otherwise everything restarts from DEFAULT.
            if (CRSVehicle.Instance.VehicleMake == null)
            {
                // Clear all vehicle informations
                _completeVehicleList.Clear();
                _selectionLevel = SelectionLevel.SELECTIONLEVEL_DEFAULT;

                // Region and language are rewritten only when they differ from the preferences,
                // using the lower-case abbreviation of the preferred language.
                if (CRSVehicle.Instance.VehicleRegion != Preferences.CRS_Region || CRSVehicle.Instance.VehicleLanguageCode != GetCompatibleLanguageAbbreviation())
                {
                    setCRSVehicleToPreferences();
                }

                // Passing the stored code returns it unchanged unless it is blank, so this
                // comparison holds for any non-blank code. A blank code is compared with the
                // preference abbreviation instead and, if the two differ, the lower-cased ENU
                // fallback is used.
                if (CRSVehicle.Instance.VehicleLanguageCode == GetCompatibleLanguageAbbreviation(CRSVehicle.Instance.VehicleLanguageCode))
                {
                    _lngAbbr = CRSVehicle.Instance.VehicleLanguageCode;
                }
                else
                {
                    _lngAbbr = "ENU".ToLower();
                }
            }

            // A pending search request starts listing after the model level, so the next list
            // shown is the model infos for the make and model in CRSVehicle.Instance; clearing the
            // flag makes this happen only once.
            if (CRSVehicle.Instance.IsSearchRequest == true)
            {
                _selectionLevel = SelectionLevel.SELECTIONLEVEL_MODEL;
                CRSVehicle.Instance.IsSearchRequest = false;
            }

            // Example: with no make stored, the level is DEFAULT here and updateSelection fetches
            // the list for the level that follows it.
            await updateSelection(true);
        }

        /// <summary>
        /// A non-blank argument is returned unchanged and is not lower-cased. For a null or blank
        /// one, the preferred language is looked up in Language.LanguageList and its abbreviation
        /// lower-cased. Single throws when no entry, or more than one, matches the preference, and
        /// the lookup needs Preferences to be loaded first.
        /// </summary>
        public string GetCompatibleLanguageAbbreviation(string la = null)
        {
            string lngAbbr = string.Empty;
            if(string.IsNullOrWhiteSpace(la))
            {
                lngAbbr = Language.LanguageList.Single(s => s.LanguageLocale == Preferences.CRS_Language).LanguageAbbreviation.ToLower();
            }
            else
            {
                lngAbbr = la;
            }

            return lngAbbr;
        }

        /// <summary>
        /// Copies the preferred region and language onto the shared vehicle, touching each only
        /// when it differs.
        /// </summary>
        private void setCRSVehicleToPreferences()
        {
            if (CRSVehicle.Instance.VehicleRegion != Preferences.CRS_Region)
            {
                CRSVehicle.Instance.VehicleRegion = Preferences.CRS_Region;
            }
            
            if (CRSVehicle.Instance.VehicleLanguageCode != GetCompatibleLanguageAbbreviation())
            {
                CRSVehicle.Instance.VehicleLanguageCode = GetCompatibleLanguageAbbreviation();
            }
        }

        /// <summary>
        /// The mediator is handed the "GoToMainMenu" key with no payload.
        /// </summary>
        private void navigateToMainMenu()
        {
            _crsMediatorService.Notify("GoToMainMenu", null);
        }
        
        /// <summary>
        /// Stores the tapped object on CRSVehicle.Instance only when its runtime type matches the
        /// level currently shown, then moves on with updateSelection; the finally clears IsBusy
        /// even if the update throws. Example: at SELECTIONLEVEL_MODEL a tapped Model becomes
        /// VehicleModel, and the model info list is fetched next.
        /// </summary>
        private async Task onItemTapped(ManualSelectionItem manualSelectionItem)
        {
            // Null items and taps during an update are ignored without any feedback.
            if (manualSelectionItem != null && IsBusy == false)
            {
                IsBusy = true;

                try
                {
                    if (manualSelectionItem.ItemObject is Make make && _selectionLevel == SelectionLevel.SELECTIONLEVEL_MAKE)
                    {
                        CRSVehicle.Instance.VehicleMake = make;
                    }
                    else if (manualSelectionItem.ItemObject is Model model && _selectionLevel == SelectionLevel.SELECTIONLEVEL_MODEL)
                    {
                        CRSVehicle.Instance.VehicleModel = model;
                    }
                    else if (manualSelectionItem.ItemObject is ModelInfo modelInfo && _selectionLevel == SelectionLevel.SELECTIONLEVEL_MODEL_INFO)
                    {
                        CRSVehicle.Instance.VehicleModelInfo = modelInfo;
                    }
                    else if (manualSelectionItem.ItemObject is ExtraModelInfo extraModelInfo && _selectionLevel == SelectionLevel.SELECTIONLEVEL_EXTRA_MODEL_INFO)
                    {
                        CRSVehicle.Instance.VehicleExtraModelInfo = extraModelInfo;
                    }
                    else if (manualSelectionItem.ItemObject is BodyStyle bodyStyle && _selectionLevel == SelectionLevel.SELECTIONLEVEL_BODY_STYLE)
                    {
                        CRSVehicle.Instance.VehicleBodyStyle = bodyStyle;
                    }
                    else if (manualSelectionItem.ItemObject is BodyStyleInfo bodyStyleInfo && _selectionLevel == SelectionLevel.SELECTIONLEVEL_BODY_STYLE_INFO)
                    {
                        CRSVehicle.Instance.VehicleBodyStyleInfo = bodyStyleInfo;
                    }
                    else if (manualSelectionItem.ItemObject is RooftopType rooftopType && _selectionLevel == SelectionLevel.SELECTIONLEVEL_ROOFTOP_TYPE)
                    {
                        CRSVehicle.Instance.VehicleRooftopType = rooftopType;
                    }
                    else if (manualSelectionItem.ItemObject is ModelYear modelYear && _selectionLevel == SelectionLevel.SELECTIONLEVEL_MODEL_YEAR)
                    {
                        CRSVehicle.Instance.VehicleModelYear = modelYear;
                    }

                    // Called whether or not one of the assignments above matched, so the level
                    // moves on in either case.
                    await updateSelection();
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        
        /// <summary>
        /// async void because it serves as the Action handler of BreadCrumbCommand; any failure is
        /// wrapped as a CRSException with code 15002 and rethrown from the handler.
        /// </summary>
        private async void onBreadCrumbTapped(object selectionLevel)
        {
            if (IsBusy == false)
            {
                IsBusy = true;

                try
                {
                    // QuickSelect is switched off during the update so that single-entry levels
                    // are listed rather than skipped, letting the user pick again at the tapped
                    // level; the saved value is put back after updateSelection returns. Entries
                    // that are chosen automatically regardless of QuickSelect, such as a single
                    // blank extra model info, are still skipped.
                    bool storedSettingQuicSelect = Preferences.QuickSelect;
                    Preferences.QuickSelect = false;

                    // A non-string parameter becomes null and TryParse fails, which restarts at
                    // DEFAULT. Because updateSelection adds one, the list shown is for the level
                    // after the parsed one, so SELECTIONLEVEL_MAKE leads to the model list.
                    if (Enum.TryParse(selectionLevel as string, out SelectionLevel level))
                    {
                        _selectionLevel = level;
                    }
                    else
                    {
                        _selectionLevel = SelectionLevel.SELECTIONLEVEL_DEFAULT;
                    }

                    await updateSelection();
                    Preferences.QuickSelect = storedSettingQuicSelect;
                }
                catch(Exception ex)
                {
                    throw CRSException.Create((int)Errors.MANUALSELECTIONVIEWMODEL_ONBREADCRUMBTAPPED_EXCEPTION, ex);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Core step loop. Each pass hands the current level to ReInitCRSVehicle, moves one level
        /// on, and then either fills the list for that level and stops, or decides the level by
        /// itself and sets reRun to carry on. Past SELECTIONLEVEL_GRAPHIC it navigates to the
        /// graphics, unless preventAutoNavigation is set, and parks the level at
        /// SELECTIONLEVEL_MODEL_YEAR.
        /// </summary>
        private async Task updateSelection(bool preventAutoNavigation = false)
        {
            bool reRun = false;

            do
            {
                reRun = false;
                // Runs before the increment, so it receives the level that was just completed.
                CRSVehicle.Instance.ReInitCRSVehicle(_selectionLevel);
                // Enum arithmetic: the next level is the member with the next numeric value, so
                // the order of the switch cases follows the enum's numbering.
                _selectionLevel += 1;

                // Levels up to and including GRAPHIC are handled in the switch; any higher value
                // ends the flow.
                if (_selectionLevel <= SelectionLevel.SELECTIONLEVEL_GRAPHIC)
                {
                    switch (_selectionLevel)
                    {
                        case SelectionLevel.SELECTIONLEVEL_MAKE:
                            // The make list depends only on vehicle type and region.
                            var makes = await _dataAccessSerivce.GetMakes(CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);
                            _completeVehicleList.Clear();

                            foreach (var make in makes)
                            {
                                _completeVehicleList.Add(new ManualSelectionItem() { ItemObject = make,  ItemDescription = make.ToString() });
                            }

                            // FILTER_BY is a format string filled with the caption of this level
                            // and followed by an ellipsis; each case sets its own.
                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.MAKE) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_MODEL:
                            var models = await _dataAccessSerivce.GetModels(CRSVehicle.Instance.VehicleMake, Preferences.WorstCase, CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);
                            _completeVehicleList.Clear();

                            foreach (var model in models)
                            {
                                _completeVehicleList.Add(new ManualSelectionItem() { ItemObject = model,  ItemDescription = model.ToString() });
                            }

                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.MODEL) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_MODEL_INFO:
                            var modelInfos = await _dataAccessSerivce.GetModelInfos(Preferences.WorstCase, CRSVehicle.Instance.VehicleMake, CRSVehicle.Instance.VehicleModel, CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);

                            // With QuickSelect on, a single model info is taken without being
                            // listed. A blank name is replaced by a new ModelInfo carrying the
                            // empty caption, and reRun moves straight on to the extra model info
                            // level.
                            if (modelInfos.Count == 1 && Preferences.QuickSelect == true)
                            {
                                CRSVehicle.Instance.VehicleModelInfo = modelInfos[0];
                                if (string.IsNullOrWhiteSpace(CRSVehicle.Instance.VehicleModelInfo.ModelInfoName))
                                    CRSVehicle.Instance.VehicleModelInfo = new ModelInfo(Resource.EMPTY_MODEL_INFO_CAPTION);
                                reRun = true;
                            }
                            else if (modelInfos.Count == 2 && Preferences.QuickSelect == true && (string.Equals(modelInfos[0].ModelInfoName, "?") || string.Equals(modelInfos[1].ModelInfoName, "?")))
                            {
                                if(string.Equals(modelInfos[0].ModelInfoName, "?"))
                                {
                                    CRSVehicle.Instance.VehicleModelInfo = modelInfos[1];
                                }
                                else
                                {
                                    CRSVehicle.Instance.VehicleModelInfo = modelInfos[0];
                                }
                                
                                if (string.IsNullOrWhiteSpace(CRSVehicle.Instance.VehicleModelInfo.ModelInfoName))
                                    CRSVehicle.Instance.VehicleModelInfo = new ModelInfo(Resource.EMPTY_MODEL_INFO_CAPTION);

                                reRun = true;
                            }
                            else
                            {
                                // Otherwise every entry is listed; blank names are overwritten on
                                // the fetched objects themselves, so the breadcrumb later shows
                                // the caption too.
                                _completeVehicleList.Clear();

                                foreach (var modelInfo in modelInfos)
                                {
                                    if (string.IsNullOrWhiteSpace(modelInfo.ModelInfoName))
                                    {
                                        modelInfo.ModelInfoName = Resource.EMPTY_MODEL_INFO_CAPTION;
                                    }

                                    _completeVehicleList.Add(new ManualSelectionItem() { ItemObject = modelInfo, ItemDescription = modelInfo.ToString() });
                                }
                            }

                            // The placeholder and breadcrumbs are also set on the auto-select
                            // branches, where the next pass overwrites them.
                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.TYPE) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_EXTRA_MODEL_INFO:
                            var extraModelInfos = await _dataAccessSerivce.GetExtraModelInfos(CRSVehicle.Instance.VehicleMake, CRSVehicle.Instance.VehicleModel, CRSVehicle.Instance.VehicleModelInfo, CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);

                            // A single entry whose name is blank or equals the empty caption is
                            // taken even with QuickSelect off; the null checks guard only this
                            // first test.
                            if((extraModelInfos != null) && (extraModelInfos.Count == 1) && (extraModelInfos[0] != null) && (extraModelInfos[0].ExtraModelInfoName != null) &&
                                (string.IsNullOrWhiteSpace(extraModelInfos[0].ExtraModelInfoName) || extraModelInfos[0].ExtraModelInfoName.Equals(Resource.EMPTY_EXTRA_MODEL_INFO_CAPTION)))
                            {
                                CRSVehicle.Instance.VehicleExtraModelInfo = extraModelInfos[0];
                                reRun = true;
                            }
                            else if (extraModelInfos.Count == 1 && Preferences.QuickSelect == true)
                            {
                                CRSVehicle.Instance.VehicleExtraModelInfo = extraModelInfos[0];
                                reRun = true;
                            }
                            else
                            {
                                // Listed entries with blank names get the empty extra model info
                                // caption written onto the object.
                                _completeVehicleList.Clear();

                                foreach (var extraModelInfo in extraModelInfos)
                                {
                                    if (string.IsNullOrWhiteSpace(extraModelInfo.ExtraModelInfoName))
                                    {
                                        extraModelInfo.ExtraModelInfoName = Resource.EMPTY_EXTRA_MODEL_INFO_CAPTION;
                                    }

                                    _completeVehicleList.Add(new ManualSelectionItem() { ItemObject = extraModelInfo, ItemDescription = extraModelInfo.ToString() });
                                }
                            }

                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.VARIANT) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_BODY_STYLE:
                            var bodyStyles = await _dataAccessSerivce.GetBodyStyles(CRSVehicle.Instance.VehicleMake, CRSVehicle.Instance.VehicleModel, CRSVehicle.Instance.VehicleModelInfo, CRSVehicle.Instance.VehicleExtraModelInfo, CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);

                            // Body styles have no blank-name rule: a single entry is skipped only
                            // under QuickSelect; otherwise it is listed as it is.
                            if (bodyStyles.Count == 1 && Preferences.QuickSelect == true)
                            {
                                CRSVehicle.Instance.VehicleBodyStyle = bodyStyles[0];
                                reRun = true;
                            }
                            else
                            {
                                _completeVehicleList.Clear();

                                foreach (var bodyStyle in bodyStyles)
                                {
                                    _completeVehicleList.Add(new ManualSelectionItem() { ItemObject = bodyStyle, ItemDescription = bodyStyle.ToString() });
                                }
                            }

                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.BODYSTYLE) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_BODY_STYLE_INFO:
                            var bodyStyleInfos = await _dataAccessSerivce.GetBodyStyleInfos(CRSVehicle.Instance.VehicleMake, CRSVehicle.Instance.VehicleModel, CRSVehicle.Instance.VehicleModelInfo, CRSVehicle.Instance.VehicleExtraModelInfo, CRSVehicle.Instance.VehicleBodyStyle, CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);
                            // Same two-step rule as for extra model infos: a single blank or
                            // empty-caption entry is always taken, and a single named one only
                            // under QuickSelect.
                            if ((bodyStyleInfos != null) && (bodyStyleInfos.Count == 1) && (bodyStyleInfos[0] != null) && (bodyStyleInfos[0].BodyStyleInfoName != null) && (string.IsNullOrWhiteSpace(bodyStyleInfos[0].BodyStyleInfoName) || bodyStyleInfos[0].BodyStyleInfoName.Equals(Resource.EMPTY_STYLE_INFO_CAPTION)))
                            {
                                CRSVehicle.Instance.VehicleBodyStyleInfo = bodyStyleInfos[0];
                                reRun = true;
                            }
                            else if (bodyStyleInfos != null && bodyStyleInfos.Count == 1 && Preferences.QuickSelect == true)
                            {
                                CRSVehicle.Instance.VehicleBodyStyleInfo = bodyStyleInfos[0];
                                reRun = true;
                            }
                            else
                            {
                                _completeVehicleList.Clear();
                                foreach (var bodyStyleInfo in bodyStyleInfos)
                                {
                                    // Here the empty caption is used only for the display text;
                                    // the object keeps its blank name, so BC_BodyStyleInfo stays
                                    // blank when such an entry is picked.
                                    string description = bodyStyleInfo.BodyStyleInfoName;
                                    if (string.IsNullOrWhiteSpace(description))
                                    {
                                        description = Resource.EMPTY_STYLE_INFO_CAPTION;
                                    }

                                    _completeVehicleList.Add(new ManualSelectionItem() {ItemObject = bodyStyleInfo, ItemDescription = description });
                                }
                            }
                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.BODYSTYLE_TYPE) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_ROOFTOP_TYPE:
                            var rooftopTypes = await _dataAccessSerivce.GetRooftopTypes(CRSVehicle.Instance.VehicleMake, CRSVehicle.Instance.VehicleModel, CRSVehicle.Instance.VehicleModelInfo, CRSVehicle.Instance.VehicleExtraModelInfo, CRSVehicle.Instance.VehicleBodyStyle, CRSVehicle.Instance.VehicleBodyStyleInfo, CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);
                            // A single rooftop whose name is blank or equals
                            // EMPTY_STYLE_INFO_CAPTION is taken without being listed, whatever
                            // QuickSelect says.
                            if ((rooftopTypes != null) && (rooftopTypes.Count == 1) && (rooftopTypes[0] != null) && (rooftopTypes[0].RooftopName != null) && (string.IsNullOrWhiteSpace(rooftopTypes[0].RooftopName) || rooftopTypes[0].RooftopName.Equals(Resource.EMPTY_STYLE_INFO_CAPTION)))
                            {
                                CRSVehicle.Instance.VehicleRooftopType = rooftopTypes[0];
                                reRun = true;
                            }
                            else if (rooftopTypes != null && rooftopTypes.Count == 1 && Preferences.QuickSelect == true)
                            {
                                CRSVehicle.Instance.VehicleRooftopType = rooftopTypes[0];
                                reRun = true;
                            }
                            else if (rooftopTypes.None())
                            {
                                CRSVehicle.Instance.VehicleRooftopType = null;
                                reRun = true;
                            }
                            else
                            {
                                _completeVehicleList.Clear();
                                foreach (var rooftopType in rooftopTypes)
                                {
                                    // Listed rooftops with blank names get EMPTY_ROOF_INFO_TYPE
                                    // written onto the object, which the breadcrumb then shows.
                                    if (string.IsNullOrWhiteSpace(rooftopType.RooftopName))
                                    {
                                        rooftopType.RooftopName = Resource.EMPTY_ROOF_INFO_TYPE;
                                    }

                                    _completeVehicleList.Add(new ManualSelectionItem() { ItemObject = rooftopType, ItemDescription = rooftopType.RooftopName });
                                } 
                            }

                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.ROOF_TYPE) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_MODEL_YEAR:
                            // The flag passed on is true only when ShowUKMYIdentifyer and
                            // IsShowUKMYIdentifyerVisible are both true.
                            var showUKMY = Preferences.ShowUKMYIdentifyer == true && Preferences.IsShowUKMYIdentifyerVisible == true;
                            var modelYears = await _dataAccessSerivce.GetModelYears(showUKMY, CRSVehicle.Instance.VehicleMake, CRSVehicle.Instance.VehicleModel, CRSVehicle.Instance.VehicleModelInfo, CRSVehicle.Instance.VehicleExtraModelInfo, CRSVehicle.Instance.VehicleBodyStyle, CRSVehicle.Instance.VehicleBodyStyleInfo, CRSVehicle.Instance.VehicleRooftopType, CRSVehicle.Instance.VehicleType, CRSVehicle.Instance.VehicleRegion);

                            // A single year under QuickSelect is stored and reRun is set, yet the
                            // list below is still filled with that year before the loop goes on to
                            // the graphic level.
                            if (modelYears.Count == 1 && Preferences.QuickSelect == true)
                            {
                                CRSVehicle.Instance.VehicleModelYear = modelYears[0];
                                reRun = true;
                            }

                            _completeVehicleList.Clear();

                            foreach (var modelYear in modelYears)
                            {
                                _completeVehicleList.Add(new ManualSelectionItem() { ItemObject = modelYear, ItemDescription = modelYear.ToString() });
                            }

                            SearchPlaceholder = String.Format(Resource.FILTER_BY, Resource.PRODUCTION_PERIOD) + "...";
                            updateBreadCrumbs();
                            break;

                        case SelectionLevel.SELECTIONLEVEL_GRAPHIC:
                            // The final vehicle fetch runs inside TrackVehicleAsync with the
                            // MakeModel method and uses every stored part, including a rooftop
                            // that may be null.
                            var vehicle = await _lookups.TrackVehicleAsync(
                                VehicleLookupMethod.MakeModel,
                                () => _dataAccessSerivce.GetVehicle(
                                    CRSVehicle.Instance.VehicleMake,
                                    CRSVehicle.Instance.VehicleModel,
                                    CRSVehicle.Instance.VehicleModelInfo,
                                    CRSVehicle.Instance.VehicleExtraModelInfo,
                                    CRSVehicle.Instance.VehicleBodyStyle,
                                    CRSVehicle.Instance.VehicleBodyStyleInfo,
                                    CRSVehicle.Instance.VehicleRooftopType,
                                    CRSVehicle.Instance.VehicleModelYear,
                                    CRSVehicle.Instance.VehicleType,
                                    CRSVehicle.Instance.VehicleRegion));

                            // A missing vehicle aborts the whole update with error 15001; when the
                            // update came from a tap, that handler's finally still clears IsBusy.
                            if (vehicle == null)
                                throw CRSException.Create((int)Errors.MANUALSELECTIONVIEWMODEL_UPDATESELECTION_IS_INVALID_RESULT_QTY);

                            // Convert.ToUInt32 throws an OverflowException for values outside the
                            // uint range.
                            CRSVehicle.Instance.ModelRecId = Convert.ToUInt32(vehicle.ModelRecId);
                            CRSVehicle.Instance.IsAuthorizedForRescueSheet = vehicle.IsAuthorizedForRescueSheet;

                            // reRun forces one more pass, in which the level moves past GRAPHIC
                            // and the else branch below ends the flow. Example: a tap at
                            // MODEL_YEAR reaches GRAPHIC, then GRAPHIC plus one, which sends
                            // "GoToVehicleGraphics" and resets the level to MODEL_YEAR.
                            reRun = true;
                            break;
                    }

                    // Runs after every handled level, pointing the view back at the full list and
                    // clearing any search text.
                    ShowCompleteVehicleList();
                }
                else
                {
                    // During a load preventAutoNavigation is true, so finishing here only resets
                    // the level.
                    if (!preventAutoNavigation)
                    {
                        _crsMediatorService.Notify("GoToVehicleGraphics", null);
                    }

                    // Parking at MODEL_YEAR means a later updateSelection call passes MODEL_YEAR
                    // to ReInitCRSVehicle and goes straight to the graphic level again.
                    _selectionLevel = SelectionLevel.SELECTIONLEVEL_MODEL_YEAR;
                    reRun = false;
                }
            }
            while (reRun == true);
        }

        /// <summary>
        /// Model year has no breadcrumb; each text becomes null while its part is unset.
        /// </summary>
        private void updateBreadCrumbs()
        {
            BC_Make = CRSVehicle.Instance.VehicleMake?.MakeName;
            BC_Model = CRSVehicle.Instance.VehicleModel?.ModelName;
            BC_ModelInfo = CRSVehicle.Instance.VehicleModelInfo?.ModelInfoName;
            BC_ExtraModelInfo = CRSVehicle.Instance.VehicleExtraModelInfo?.ExtraModelInfoName;
            BC_BodyStyle = CRSVehicle.Instance.VehicleBodyStyle?.BodyStyleName;
            BC_BodyStyleInfo = CRSVehicle.Instance.VehicleBodyStyleInfo?.BodyStyleInfoName;
            BC_RooftopType = CRSVehicle.Instance.VehicleRooftopType?.RooftopName;
        }
        
        /// <summary>
        /// Builds a new collection of the items whose accent-stripped description contains the
        /// accent-stripped filter, ignoring case under the invariant culture; an empty filter
        /// matches every item. Since the result is a copy, later Clear or Add calls on the complete
        /// list do not reach the view until the list is reset.
        /// </summary>
        private void UpdateFilteredSelectionList()
        {
            FilteredVehicleList = new ObservableCollection<ManualSelectionItem>(_completeVehicleList.Where(item => item.ItemDescription.RemoveAccents().Contains(SearchFilter.RemoveAccents(), StringComparison.InvariantCultureIgnoreCase)));
        }

        /// <summary>
        /// The view is pointed at the complete list first and the text cleared second. If the text
        /// actually changes, the filter then runs with an empty string and replaces the view list
        /// with a full copy; if the text was already empty, the view keeps the shared instance.
        /// </summary>
        private void ShowCompleteVehicleList()
        {
            FilteredVehicleList = _completeVehicleList;
            SearchFilter = string.Empty;
        }
    }
}
