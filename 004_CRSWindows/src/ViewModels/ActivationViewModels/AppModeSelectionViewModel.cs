/*
 * Drives the activation screen where the user picks an application mode and, when one is stored,
 * sees a device removal code. The loading command runs Initialize, which offers the single
 * full-license mode and reads a 25-digit code from removalcode.txt under the device root path.
 * Picking a mode in the bound selector calls NavigateTo, which asks the mediator for the
 * connection-state screen and then clears the selection again. The code is shown split into five
 * 5-digit groups and can be copied whole to the clipboard.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.FileSystem;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    public class AppModeSelectionViewModel : ViewModelBase
    {
        private readonly ILogger _logger;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly IClipboardBusinessService _clipboardBusinessService;
        private readonly IFileSystemService _fileSystemService;
        private readonly ICRSMediatorService _crsMediatorService;

        /// <summary>
        /// Holds a mode only while the setter runs, because NavigateTo resets it to null right
        /// after each non-null pick.
        /// </summary>
        private CRSAppMode _selectedCrsAppMode;
        private List<CRSAppMode> _crsAppModes;
        private bool _showRemovalCode;
        private string _removalCode;

        /// <summary>
        /// Every dependency is required, and a null one throws ArgumentNullException. Nothing is
        /// loaded here: modes and the removal code appear only once the view runs LoadingCommand.
        /// </summary>
        public AppModeSelectionViewModel(
            ILogger<AppModeSelectionViewModel> logger,
            IDeviceHelperFunctions deviceHelperFunctions,
            IClipboardBusinessService clipboardBusinessService,
            IFileSystemService fileSystemService,
            ICRSMediatorService crsMediatorService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
            _clipboardBusinessService = clipboardBusinessService ?? throw new ArgumentNullException(nameof(clipboardBusinessService));
            _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));

            LoadingCommand = new RelayCommand(Initialize);
            CopyRenewalToClipboardCommand = new RelayCommand(CopyRenewalCodeToClipboard);
        }

        #region PROPERTIES INTERFACE
        public CRSAppMode SelectedCrsAppMode { get => _selectedCrsAppMode;
            set
            {
                // This compares references, not values, so a different instance carrying the same
                // mode still passes and navigates again.
                if (ReferenceEquals(value, _selectedCrsAppMode)) return;

                // Need to set CrsAppMode to selected value
                // But afterwards reset the combobox to empty
                _selectedCrsAppMode = value;

                // Do the Selection Changed stuff first, afterwards
                NavigateTo(_selectedCrsAppMode);

                // For any non-null pick, NavigateTo has already nulled the field, so listeners
                // re-read null. Assigning null itself skips navigation and only raises this event.
                RaisePropertyChanged(nameof(SelectedCrsAppMode));
            }
        }

        public List<CRSAppMode> CRSAppModes { get => _crsAppModes; set => Set(ref _crsAppModes, value); }

        public bool ShowRemovalCode { get => _showRemovalCode; set => Set(ref _showRemovalCode, value); }

        public string RemovalCode
        {
            get => _removalCode;
            set
            {
                // The five part properties are computed from this value and store nothing, so each
                // of them must be notified as well.
                if (value != _removalCode)
                {
                    _removalCode = value;

                    RaisePropertyChanged(nameof(RemovalCode));
                    RaisePropertyChanged(nameof(RemovalCodePart1));
                    RaisePropertyChanged(nameof(RemovalCodePart2));
                    RaisePropertyChanged(nameof(RemovalCodePart3));
                    RaisePropertyChanged(nameof(RemovalCodePart4));
                    RaisePropertyChanged(nameof(RemovalCodePart5));
                }
            }
        }

        /// <summary>
        /// Each part is a fixed 5-character slice of the code. For a 25-digit code, part 1 is
        /// characters 0 to 4 and part 5 is characters 20 to 24.
        /// </summary>
        public string RemovalCodePart1 { get => GetCharacters(RemovalCode, 0); }

        public string RemovalCodePart2 { get => GetCharacters(RemovalCode, 5); }

        public string RemovalCodePart3 { get => GetCharacters(RemovalCode, 10); }

        public string RemovalCodePart4 { get => GetCharacters(RemovalCode, 15); }

        public string RemovalCodePart5 { get => GetCharacters(RemovalCode, 20); }

        public RelayCommand LoadingCommand { get; set; }

        public RelayCommand CopyRenewalToClipboardCommand { get; set; }
        #endregion

        #region COMMANDS
        #endregion

        #region FUNCTIONS
        private void Initialize()
        {
            // The list is rebuilt on every load and holds just the full-license mode, whose title
            // is the resource string in upper case.
            CRSAppModes = new List<CRSAppMode>
            {
                new()
                {
                    ApplicationMode = AppMode.APPMODE_CRS_FULL,
                    Title = Resource.ACTIVATION_CRS_LICENSE_ACTIVATION.ToUpper(),
                    Description = Resource.ACTIVATION_CRS_LICENSE_ACTIVATION_DESCRIPTION
                }
            };

            // The flag is reset first, so a later load that finds no valid code file hides a panel
            // shown earlier.
            ShowRemovalCode = false;

            // On a match, ReadRemovalCodeFromFile has already assigned RemovalCode, so the
            // assignment below finds no change and raises nothing.
            var text = ReadRemovalCodeFromFile();
            if (!string.IsNullOrWhiteSpace(text))
            {
                RemovalCode = text;
                ShowRemovalCode = true;
            }
        }

         private void NavigateTo(CRSAppMode? selectedAppMode)
        {
            if (selectedAppMode is not null)
            {
                if (selectedAppMode.ApplicationMode == AppMode.APPMODE_CRS_FULL)
                {
                    _crsMediatorService.Notify(Constants.GO_TO_CONNECTION_STATE_SELECTION);
                }

                // This runs for every non-null mode, including one that triggered no navigation,
                // so the selector always returns to empty.
                _selectedCrsAppMode = null;
            }
        }

        private string GetCharacters(string input, int start)
        {
            // Any other length, including null or blank, yields an empty string, so a malformed
            // code leaves all five groups blank. For example, with start 10 the slice is
            // characters 10 to 14.
            if (!string.IsNullOrWhiteSpace(input) && input.Length == 25)
                return input.Substring(start, 5);

            return string.Empty;
        }

        internal void CopyRenewalCodeToClipboard()
        {
            // Nothing is copied when no code has been loaded.
            if (!string.IsNullOrWhiteSpace(RemovalCode))
            {
                _clipboardBusinessService.Copy(RemovalCode);
            }
        }

        internal string ReadRemovalCodeFromFile()
        {
            // The file is expected directly under the device root path.
            var path = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, "removalcode.txt");
            var output = _fileSystemService.ReadStringFromFile(path);

            // Only a run of 25 digits 0 to 9 passes. Letters, spaces or a different length make
            // the method return an empty string and leave RemovalCode unchanged.
            if (Regex.Match(output, @"^[0-9]{25}$").Success)
            {
                RemovalCode = output;

                return output;
            }

            return string.Empty;
        }
        #endregion

        private enum Errors
        {
            ONSELECTEDSELECTIONCHANGED_UNKNOWN_OBJECT_ERROR = 49801,
            ONSELECTEDSELECTIONCHANGED_SELECTEDITEM_NULL_ARGUMENT = 49802,
        }
    }
}
