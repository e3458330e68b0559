/*
 * Code-behind that only loads its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

public partial class TemperatureMeasurement : UserControl
{
	public TemperatureMeasurement()
	{
		InitializeComponent();
	}
}
