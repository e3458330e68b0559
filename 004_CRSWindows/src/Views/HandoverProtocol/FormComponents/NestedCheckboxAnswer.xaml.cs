using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

/// <summary>
/// Interaction logic for NestedCheckboxAnswer.xaml
/// </summary>
public partial class NestedCheckboxAnswer : UserControl
{
    /// <summary>
    /// InitializeComponent builds the XAML-defined elements before any other use.
    /// </summary>
    public NestedCheckboxAnswer()
    {
        InitializeComponent();
    }
}
