/*
 * When the settings view unloads, it clears the view model's modified flag, stops the camera
 * preview and calls the view model's unload hook.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for SettingsUserControl.xaml
    /// </summary>
    public partial class SettingsUserControl : UserControl
    {
        public SettingsUserControl()
        {
            InitializeComponent();

            Unloaded += (s, e) => SettingsUserControl_Unloaded(s, e);
        }

        private void SettingsUserControl_Unloaded(object sender, RoutedEventArgs eventArgs)
        {
            if (this.DataContext is CRS.Windows.ViewModels.SettingsViewModel viewModel)
            {
                // The flag is cleared before OnUnLoadSettings runs, so that method sees the
                // settings as unmodified.
                viewModel.IsModified = false;
                eventArgs.Handled = true;
                viewModel.StopPreviewCamera();
                viewModel.OnUnLoadSettings();
            }
        }
    }
}
