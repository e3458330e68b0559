/*
 * Code-behind that defines no members except a constructor loading the XAML layout.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews
{
    public partial class LicenceTypeSelectionUserControl : UserControl
    {
        public LicenceTypeSelectionUserControl()
        {
            InitializeComponent();
        }
    }
}
