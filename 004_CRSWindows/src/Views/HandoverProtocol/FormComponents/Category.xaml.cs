using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

/// <summary>
/// Interaction logic for Category.xaml
/// </summary>
public partial class Category : UserControl
{
    public Category()
    {
        // Loads the markup from Category.xaml; named elements stay null until this runs.
        InitializeComponent();
    }
}
