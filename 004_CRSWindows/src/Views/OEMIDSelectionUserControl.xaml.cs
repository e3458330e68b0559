/*
 * Moves keyboard focus to the OEM ID entry box once the control has loaded, so the user can type
 * straight away.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for OEMIDSelectionUserControl.xaml
    /// </summary>
    public partial class OEMIDSelectionUserControl : UserControl
    {
        public OEMIDSelectionUserControl()
        {
            InitializeComponent();

            Loaded += OEMIDSelectionUserControl_Loaded;
        }

        private void OEMIDSelectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is only taken when the box holds no visible text, so a value that is already
            // there keeps its caret.
            if (string.IsNullOrWhiteSpace(OemIdEntry.Text))
            {
                OemIdEntry.Focus();
            }
        }
    }
}
