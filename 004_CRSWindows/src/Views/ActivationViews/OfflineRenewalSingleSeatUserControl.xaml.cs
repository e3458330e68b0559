using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews
{
    public partial class OfflineRenewalSingleSeatUserControl : UserControl
    {
        public OfflineRenewalSingleSeatUserControl()
        {
            InitializeComponent();
            // Focusing waits for Loaded, when the control is part of the visual tree.
            Loaded += OfflineRenewalSingleSeatUserControl_Loaded;
        }

        /// <summary>
        /// Used to focus the LicenceCodeEntry control on load when it is empty.
        /// </summary>
        private void OfflineRenewalSingleSeatUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A code already entered keeps the current focus; only blank or whitespace text pulls
            // focus here.
            if (string.IsNullOrWhiteSpace(LicenceCodeEntry.Text))
            {
                LicenceCodeEntry.Focus();
            }
        }
    }
}
