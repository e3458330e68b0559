/*
 * Code-behind with nothing beyond the constructor, which loads the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews
{
    public partial class LicenceManagementUserControl : UserControl
    {
        public LicenceManagementUserControl()
        {
            InitializeComponent();
        }
    }
}
