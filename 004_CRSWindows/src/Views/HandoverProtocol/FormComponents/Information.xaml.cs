using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

/// <summary>
/// Interaction logic for Information.xaml
/// </summary>
public partial class Information : UserControl
{
    /// <summary>
    /// InitializeComponent loads the XAML layout; named elements exist only after it.
    /// </summary>
    public Information()
    {
        InitializeComponent();
    }
}
