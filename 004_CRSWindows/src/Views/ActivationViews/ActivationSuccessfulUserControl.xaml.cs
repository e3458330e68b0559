/*
 * Code-behind with no logic of its own; the constructor just loads the XAML layout.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews
{
    public partial class ActivationSuccessfulUserControl : UserControl
    {
        public ActivationSuccessfulUserControl()
        {
            InitializeComponent();
        }
    }
}
