/*
 * User control with one dependency property, CustomText, a string defaulting to null that bindings
 * can set; otherwise it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.Controls;

/// <summary>
/// Interaction logic for WarningBar.xaml
/// </summary>

public partial class WarningBar : UserControl
{
	public static readonly DependencyProperty CustomTextProperty =
		DependencyProperty.Register(nameof(CustomText),
			typeof(string),
			typeof(WarningBar),
			new PropertyMetadata(null));

	public string CustomText
	{
		get => (string)GetValue(CustomTextProperty);
		set => SetValue(CustomTextProperty, value);
	}

	public WarningBar()
	{
		InitializeComponent();
	}
}
