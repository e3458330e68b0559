using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

/// <summary>
/// Interaction logic for DateTimeAnswer.xaml
/// </summary>
public partial class DateTimeAnswer : UserControl
{
    public DateTimeAnswer()
    {
        // Creates the DateTimeAnswer.xaml content; named elements are unset before this call.
        InitializeComponent();
    }
}
