using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

/// <summary>
/// Interaction logic for TextAnswer.xaml
/// </summary>
public partial class TextAnswer : UserControl
{
	/// <summary>
	/// InitializeComponent builds the XAML-defined elements before any other use.
	/// </summary>
	public TextAnswer()
	{
		InitializeComponent();
	}
}
