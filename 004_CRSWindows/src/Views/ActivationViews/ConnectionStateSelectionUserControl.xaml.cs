/*
 * Plain code-behind: the constructor runs InitializeComponent so the XAML content exists on
 * creation.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews
{
    public partial class ConnectionStateSelectionUserControl : UserControl
    {
        public ConnectionStateSelectionUserControl()
        {
            InitializeComponent();
        }
    }
}
