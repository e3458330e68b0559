/*
 * Runs the main window and lets it live in the system tray. A tray icon is created lazily whenever
 * the precondition service allows it, and it is shown only while the window is hidden. Closing the
 * window either hides it to the tray or quits after an optional Yes/No confirmation that a stored
 * preference controls. The window also manages a connectivity tooltip on BtnConnectivity, which a
 * click toggles, the view model can close, and which closes by itself after the pointer has stayed
 * off the button for three seconds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;
using com.fennozo.CRS.Windows.Services.BackgroundManagement.BusinessServices;
using com.fennozo.CRS.Windows.Services.BackgroundManagement.Models;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Views;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.ViewModels;
using CRS.Fennozo.Resources.Windows;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Subjects;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Tray icon, null until createNotifyIcon first builds it; later calls reuse this instance,
        /// and it is disposed only when a confirmed close goes through.
        /// </summary>
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        private WindowState _windowState;
        private readonly ILogger _logger;
        private readonly ICheckPreconditionNotifyIconBusinessService _checkPreconditionNotifyIconBusinessService;
        private readonly INotifyIconCreatorBusinessService _notifyIconCreatorBusinessService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly ICRSPreferenceService _preferenceService;

        public MainWindow(
            ILogger<MainWindow> logger,
            ICheckPreconditionNotifyIconBusinessService checkPreconditionNotifyIconBusinessService,
            INotifyIconCreatorBusinessService notifyIconCreatorBusinessService,
            INotificationDialogService notificationDialogService,
            ICRSPreferenceService preferenceService
        )
        {
            InitializeComponent();
            _logger = logger ?? throw new ArgumentNullException("logger");
            _checkPreconditionNotifyIconBusinessService = checkPreconditionNotifyIconBusinessService ?? throw new ArgumentNullException("checkPreconditionNotifyIconBusinessService");
            _notifyIconCreatorBusinessService = notifyIconCreatorBusinessService ?? throw new ArgumentNullException("notifyIconCreatorBusinessService");
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException("notificationDialogService");
            _preferenceService = preferenceService ?? throw new ArgumentNullException("preferenceService");

            if (mustApplyNotifyIcon()) {
                createNotifyIcon();
            }

            // The view model's CloseConnectivityTooltipCommand event is routed to
            // ConnectivityTooltipClose, so the view model can close the tooltip without touching
            // the control.
            MainViewModel vm = DataContext as MainViewModel;
            vm.CloseConnectivityTooltipCommand += ConnectivityTooltipClose;
            EnableAutoCloseConnectivityTooltipAfter(TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// The subscription runs from Loaded to Unloaded, and the captured local carries it from
        /// the Loaded handler to the Unloaded handler.
        /// </summary>
        private void EnableAutoCloseConnectivityTooltipAfter(TimeSpan timeSpan)
        {
            IDisposable subscription = null;

            var mouseHoverStateStream = Observable
                .Merge(
                    BtnConnectivity.Events().MouseEnter.Select(_ => true),
                    BtnConnectivity.Events().MouseLeave.Select(_ => false)
                );

            // Throttle passes a value only after timeSpan with no newer one, so with three
            // seconds, leaving and re-entering within two seconds never closes the tooltip; IsOpen
            // is read on the UI thread, and only a settled false gets through.
            var shouldCloseConnToolTip = mouseHoverStateStream.Throttle(timeSpan)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Where(isHover => !isHover && ConnectivityTooltip.IsOpen);

            // Disposing on Unloaded stops the throttled stream from closing the tooltip after the
            // window has left the visual tree.
            this.Events().Loaded.Subscribe(a =>
            {
                subscription = shouldCloseConnToolTip.Subscribe(_ => ConnectivityTooltip.IsOpen = false);
            });
            this.Events().Unloaded.Subscribe(_ =>
            {
                subscription?.Dispose();
            });
        }


        /// <summary>
        /// The precondition service is asked again on each call, with no cached answer; the
        /// constructor, the visibility handler and the closing handler all decide through this.
        /// </summary>
        private bool mustApplyNotifyIcon()
        {
            _logger.LogTrace($"Executing {nameof(MainWindow)}::{nameof(mustApplyNotifyIcon)}");
            _logger.LogInformation("Check if the notify icon must be applied");
            return _checkPreconditionNotifyIconBusinessService.Execute();
        }

        private void createNotifyIcon()
        {
            _logger.LogTrace($"Executing {nameof(MainWindow)}::{nameof(createNotifyIcon)}");
            _logger.LogInformation("Create the notify icon");

            // The icon is created only once; later calls just log, so callers can call this
            // repeatedly.
            if (_notifyIcon == null)
            {
                /// Init field for notify icon
                _logger.LogInformation("Creating the notify icon");

                _notifyIcon = _notifyIconCreatorBusinessService.Execute(new NotifyIconSettings()
                {
                    BalloonTipText = String.Format(Resource.APP_KEEP_RUNNING_IN_BACKGROUND, Resource.CRS_CAMELCASE),
                    Icon = "com.fennozo.CRS.Windows.icon.ico",
                    Text = Resource.CRS_CAMELCASE
                });

                /// Register events
                _notifyIcon.DoubleClick += (s, e) =>
                {
                    // Double-clicking the tray icon brings the hidden window back and puts back
                    // the stored _windowState.
                    this.Show();
                    this.WindowState = this._windowState;
                };
                return;
            }

            _logger.LogInformation("Notify icon is already created");

        }

        /// <summary>
        /// Makes the tray icon visible exactly while the window is hidden, creating the icon first
        /// if needed; when the precondition fails, the icon is left unchanged.
        /// </summary>
        public void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            _logger.LogTrace($"Executing {nameof(MainWindow)}::{nameof(OnIsVisibleChanged)}");
            _logger.LogInformation("Visibility of window has changed");

            if (mustApplyNotifyIcon())
            {
                createNotifyIcon();
                if (_notifyIcon != null)
                {
                    _logger.LogInformation($"Visibility of icon: {!IsVisible}");
                    _notifyIcon.Visible = !IsVisible;
                }
            }
        }

        /// <summary>
        /// The close is cancelled up front, and only the paths that really close the window clear
        /// Cancel again; any other outcome, such as No in the dialog, leaves the window open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _logger.LogTrace($"Executing {nameof(MainWindow)}::{nameof(OnClosing)}");
            _logger.LogInformation("Window is preparing to be closed");

            // Set the CancelEventArgs.Cancel Property to True so the window does not close.
            e.Cancel = true;

            // Cancel stays true here, so the window only hides and the application keeps running.
            if (this.mustApplyNotifyIcon())
            {
                _logger.LogInformation("Window is being hidden in systemtray");
                this.Hide();
            }
            else
            {
                bool showConfirmation = _preferenceService.Load().ShowShutdownConfirmation;
                if (showConfirmation)
                {
                    // Only a Yes result lets the close proceed.
                    if (_notificationDialogService.ShowDialog(Resource.MESSAGE_QUIT_CRS, Resource.MESSAGE_QUIT_CRS, true, true, false, false) == MessageBoxResult.Yes)
                    {
                        _logger.LogInformation("Window is being closed");
                        e.Cancel = false;
                        this._notifyIcon?.Dispose();
                        base.OnClosing(e);
                    }
                }
                else
                {
                    _logger.LogInformation("Window is being closed");
                    e.Cancel = false;
                    base.OnClosing(e);
                }
            }
        }

        private void ConnectivityButton_OnClick(object sender, RoutedEventArgs e)
        {
            ConnectivityTooltip.PlacementTarget = BtnConnectivity;
            ConnectivityTooltip.IsOpen = !ConnectivityTooltip.IsOpen;
        }

        public void ConnectivityTooltipClose(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the change on the window's UI thread, whichever thread raises
            // the event.
            this.Dispatcher.Invoke(() => { ConnectivityTooltip.IsOpen = false; });
        }

    }
}
