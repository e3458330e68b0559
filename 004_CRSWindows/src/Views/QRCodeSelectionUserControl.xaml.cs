/*
 * Keeps a view model's Orientation in step with the screen rotation. It starts with the current
 * Windows Forms screen orientation and then re-reads it on every display-settings change. Each
 * reading is mapped to a System.Drawing rotation. The subscription begins on Loaded and ends on
 * Unloaded.
 */
using com.fennozo.CRS.Windows.ViewModels;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for QRCodeSelectionUserControl.xaml
    /// </summary>
    public partial class QRCodeSelectionUserControl : UserControl
    {
        public QRCodeSelectionUserControl()
        {
            // The control is its own DataContext from construction. The Loaded handler below acts
            // only if something later replaces it with a QRCodeSelectionViewModel.
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Emits the current orientation immediately through StartWith, then one value per
        /// display-settings change. DistinctUntilChanged drops repeats, so a resolution change
        /// without a rotation emits nothing.
        /// </summary>
        private IObservable<System.Drawing.RotateFlipType> GetScreenOrientationStream()
        {
            var screenOrientationObservable = Observable.FromEventPattern(handler => Microsoft.Win32.SystemEvents.DisplaySettingsChanged += handler, handler => Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= handler)
                                                        .Select(_ => ToRotateFlipType(System.Windows.Forms.SystemInformation.ScreenOrientation))
                                                        .DistinctUntilChanged()
                                                        .StartWith(ToRotateFlipType(System.Windows.Forms.SystemInformation.ScreenOrientation));

            return screenOrientationObservable;
        }

        /// <summary>
        /// Turning the screen to portrait gives Angle90, which maps to Rotate90FlipNone. Any value
        /// outside the four angles falls back to no rotation.
        /// </summary>
        private System.Drawing.RotateFlipType ToRotateFlipType(System.Windows.Forms.ScreenOrientation orientation)
        {
            return orientation switch
            {
                System.Windows.Forms.ScreenOrientation.Angle0 => System.Drawing.RotateFlipType.RotateNoneFlipNone,
                System.Windows.Forms.ScreenOrientation.Angle90 => System.Drawing.RotateFlipType.Rotate90FlipNone,
                System.Windows.Forms.ScreenOrientation.Angle180 => System.Drawing.RotateFlipType.Rotate180FlipNone,
                System.Windows.Forms.ScreenOrientation.Angle270 => System.Drawing.RotateFlipType.Rotate270FlipNone,
                _ => System.Drawing.RotateFlipType.RotateNoneFlipNone,
            };
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var dataContext = this.DataContext;

            if (dataContext is QRCodeSelectionViewModel viewModel)
            {
                // SystemEvents is static, so the handler would stay attached to it. TakeUntil
                // Unloaded completes the stream, which makes FromEventPattern remove that handler.
                GetScreenOrientationStream()
                    .TakeUntil(this.Events().Unloaded)
                    .Subscribe(screenOrientation =>
                    {
                        viewModel.Orientation = screenOrientation;
                    });
            }
        }
    }
}
