/*
 * Code-behind holding no state or handlers; construction only builds the XAML-declared visual
 * tree.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews
{
    public partial class AppModeSelectionUserControl : UserControl
    {
        public AppModeSelectionUserControl()
        {
            InitializeComponent();
        }
    }
}
