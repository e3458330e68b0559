using AForge.Video;
using AForge.Video.DirectShow;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Camera;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSGlobals;
using com.fennozo.CRSGlobals.Constants.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace com.fennozo.CRS.Windows.ViewModels
{
    /// <summary>
    /// View model of the settings page: edits the user preferences and saves them on request
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private readonly ILogger<SettingsViewModel> _logger;
        private readonly ICRSPreferenceService _preferenceService;
        private readonly ICRSMediatorService _crsMediatorService;

        private bool _isModified;
        private CRSLocale _crsLanguage;
        private DatabaseSourceViewModel _selectedDatabaseSource;
        private DataUpdateMode _dataUpdateMode;
        private bool _darkMode;
        private bool _startupMaximized;
        private bool _connectivityHidden;
        private bool _showShutdownConfirmation;
        private bool _quickSelect;
        private bool _worstCase;
        private bool _mobileDataEnabled;
        private bool _suppressStartupDataUpdateMessage;
        private bool _enableUsageMetrics;
        private IReadOnlyList<VideoDevice> _cameras;
        private VideoDevice _selectedCamera;
        private BitmapSource _previewImage;
        private VideoCaptureDevice _previewCamera;

        public SettingsViewModel(ILogger<SettingsViewModel> logger, ICRSPreferenceService preferenceService, ICRSMediatorService crsMediatorService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));

            LoadingCommand = new RelayCommand(LoadSettings);
            SavePreferencesCommand = new RelayCommand(SavePreferences);
            PreviewCameraCommand = new RelayCommand(StartPreviewCamera, () => SelectedCamera != null);
            MainMenuEditorCommand = new RelayCommand(() => _crsMediatorService.Notify(Constants.GO_TO_MAIN_MENU_EDITOR));
        }

        #region Public Properties
        public RelayCommand LoadingCommand { get; }
        public RelayCommand SavePreferencesCommand { get; }
        public RelayCommand PreviewCameraCommand { get; }
        public RelayCommand MainMenuEditorCommand { get; }

        /// <summary>
        /// Gets or sets whether a setting was changed since the last load or save; broadcast so the main window shows the save button
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set => Set(ref _isModified, value, true);
        }

        public IReadOnlyList<Language> Languages => Language.LanguageList;

        public CRSLocale CRS_Language
        {
            get => _crsLanguage;
            set => SetSetting(ref _crsLanguage, value);
        }

        public IEnumerable<DatabaseSourceViewModel> DatabaseSources => DatabaseSourceViewModel.DatabaseSources;

        public DatabaseSourceViewModel SelectedDatabaseSource
        {
            get => _selectedDatabaseSource;
            set => SetSetting(ref _selectedDatabaseSource, value);
        }

        public IEnumerable<DataUpdateMode> DataUpdateModes => Enum.GetValues<DataUpdateMode>();

        public DataUpdateMode DataUpdateMode
        {
            get => _dataUpdateMode;
            set => SetSetting(ref _dataUpdateMode, value);
        }

        public bool DarkMode
        {
            get => _darkMode;
            set => SetSetting(ref _darkMode, value);
        }

        public bool StartupMaximized
        {
            get => _startupMaximized;
            set => SetSetting(ref _startupMaximized, value);
        }

        public bool ConnectivityHidden
        {
            get => _connectivityHidden;
            set => SetSetting(ref _connectivityHidden, value);
        }

        public bool ShowShutdownConfirmation
        {
            get => _showShutdownConfirmation;
            set => SetSetting(ref _showShutdownConfirmation, value);
        }

        public bool QuickSelect
        {
            get => _quickSelect;
            set => SetSetting(ref _quickSelect, value);
        }

        public bool WorstCase
        {
            get => _worstCase;
            set => SetSetting(ref _worstCase, value);
        }

        public bool MobileDataEnabled
        {
            get => _mobileDataEnabled;
            set => SetSetting(ref _mobileDataEnabled, value);
        }

        public bool SuppressStartupDataUpdateMessage
        {
            get => _suppressStartupDataUpdateMessage;
            set => SetSetting(ref _suppressStartupDataUpdateMessage, value);
        }

        public bool EnableUsageMetrics
        {
            get => _enableUsageMetrics;
            set => SetSetting(ref _enableUsageMetrics, value);
        }

        public IReadOnlyList<VideoDevice> Cameras
        {
            get => _cameras;
            private set => Set(ref _cameras, value);
        }

        public VideoDevice SelectedCamera
        {
            get => _selectedCamera;
            set
            {
                // The running preview belongs to the previous camera, so it is stopped. The
                // command's CanExecute depends on a camera being selected.
                if (SetSetting(ref _selectedCamera, value))
                {
                    StopPreviewCamera();
                    PreviewCameraCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the last frame of the camera preview
        /// </summary>
        public BitmapSource PreviewImage
        {
            get => _previewImage;
            private set => Set(ref _previewImage, value);
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Stops the camera preview, if one runs
        /// </summary>
        public void StopPreviewCamera()
        {
            if (_previewCamera == null)
            {
                return;
            }

            // Unsubscribing first means a frame arriving while the device winds down cannot put an
            // image back after it is cleared. SignalToStop does not wait for the device to stop.
            _previewCamera.NewFrame -= OnPreviewFrame;
            _previewCamera.SignalToStop();
            _previewCamera = null;
            PreviewImage = null;
        }

        /// <summary>
        /// Drops the changes that were not saved, so the page shows the stored preferences the next time
        /// </summary>
        public void OnUnLoadSettings()
        {
            // Reloading also resets IsModified to false.
            LoadSettings();
        }
        #endregion Public Methods

        #region Private Methods
        private bool SetSetting<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Set returns false when the value is unchanged, so only real changes mark the page as
            // modified. CallerMemberName supplies the property name to notify.
            if (!Set(propertyName, ref field, value))
            {
                return false;
            }

            IsModified = true;
            return true;
        }

        private void LoadSettings()
        {
            _logger.LogTrace($"Executing {nameof(SettingsViewModel)}::{nameof(LoadSettings)}");

            CRSPreferences preferences = _preferenceService.Load();

            // Devices are enumerated on every load, so newly plugged or removed cameras show up.
            FilterInfoCollection devices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            Cameras = Enumerable.Range(0, devices.Count)
                .Select(index => new VideoDevice(devices[index].Name, devices[index].MonikerString))
                .ToList();

            _crsLanguage = preferences.CRS_Language;
            _selectedDatabaseSource = DatabaseSourceViewModel.OfDatabaseSource(preferences.DatabaseSource);
            _dataUpdateMode = preferences.DataUpdateMode;
            _darkMode = preferences.DarkMode;
            _startupMaximized = preferences.StartupMaximized;
            _connectivityHidden = preferences.ConnectivityHidden;
            _showShutdownConfirmation = preferences.ShowShutdownConfirmation;
            _quickSelect = preferences.QuickSelect;
            _worstCase = preferences.WorstCase;
            _mobileDataEnabled = preferences.MobileDataEnabled;
            _suppressStartupDataUpdateMessage = preferences.SuppressStartupDataUpdateMessage;
            _enableUsageMetrics = preferences.EnableUsageMetrics;
            // The stored camera is selected only if it is still connected. Otherwise the selection
            // is null and the preview command is disabled.
            _selectedCamera = Cameras.FirstOrDefault(camera => camera.Equals(preferences.SelectedCamera));

            // An empty property name makes WPF refresh every binding at once. The fields above
            // were written directly so that loading does not mark the page as modified.
            RaisePropertyChanged(string.Empty);
            PreviewCameraCommand.RaiseCanExecuteChanged();
            IsModified = false;
        }

        private void SavePreferences()
        {
            _logger.LogInformation("Saving preferences");

            // Starts from the stored preferences, so values this page does not edit are saved
            // unchanged.
            CRSPreferences preferences = _preferenceService.Load();
            preferences.CRS_Language = CRS_Language;
            // Fields with no selection keep the stored value, so a null never overwrites a saved
            // source or camera.
            preferences.DatabaseSource = SelectedDatabaseSource?.DatabaseSource ?? preferences.DatabaseSource;
            preferences.DataUpdateMode = DataUpdateMode;
            preferences.DarkMode = DarkMode;
            preferences.StartupMaximized = StartupMaximized;
            preferences.ConnectivityHidden = ConnectivityHidden;
            preferences.ShowShutdownConfirmation = ShowShutdownConfirmation;
            preferences.QuickSelect = QuickSelect;
            preferences.WorstCase = WorstCase;
            preferences.MobileDataEnabled = MobileDataEnabled;
            preferences.SuppressStartupDataUpdateMessage = SuppressStartupDataUpdateMessage;
            preferences.EnableUsageMetrics = EnableUsageMetrics;
            preferences.SelectedCamera = SelectedCamera ?? preferences.SelectedCamera;
            _preferenceService.Save(preferences);

            IsModified = false;
        }

        private void StartPreviewCamera()
        {
            // Stops any running preview so that only one capture device feeds OnPreviewFrame.
            StopPreviewCamera();

            // The command's CanExecute guarantees SelectedCamera is not null here.
            _previewCamera = new VideoCaptureDevice(SelectedCamera.MonikerString);
            _previewCamera.NewFrame += OnPreviewFrame;
            _previewCamera.Start();
        }

        private void OnPreviewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            using MemoryStream stream = new MemoryStream();
            eventArgs.Frame.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            // Save leaves the stream positioned at its end, so it must be rewound before decoding.
            stream.Position = 0;

            BitmapImage frame = new BitmapImage();
            frame.BeginInit();
            // OnLoad decodes the whole image during EndInit, so the stream can be disposed when
            // this method returns.
            frame.CacheOption = BitmapCacheOption.OnLoad;
            frame.StreamSource = stream;
            frame.EndInit();
            // Freezing makes the bitmap usable from the UI thread. AForge raises NewFrame on its
            // own capture thread.
            frame.Freeze();

            PreviewImage = frame;
        }
        #endregion Private Methods
    }
}
