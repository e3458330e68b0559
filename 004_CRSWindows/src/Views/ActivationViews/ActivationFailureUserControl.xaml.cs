/*
 * Code-behind whose constructor only calls InitializeComponent to load the XAML-defined layout.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews;

public partial class ActivationFailureUserControl : UserControl
{
    public ActivationFailureUserControl()
    {
        InitializeComponent();
    }
}
