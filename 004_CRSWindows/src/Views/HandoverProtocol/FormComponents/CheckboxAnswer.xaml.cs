using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

/// <summary>
/// Interaction logic for CheckboxAnswer.xaml
/// </summary>
public partial class CheckboxAnswer : UserControl
{
    public CheckboxAnswer()
    {
        // Builds the elements declared in CheckboxAnswer.xaml; access named parts only afterwards.
        InitializeComponent();
    }
}
