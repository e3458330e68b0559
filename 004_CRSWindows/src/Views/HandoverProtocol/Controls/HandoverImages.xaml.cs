/*
 * User control with two dependency properties for bindings: Images, a sequence of strings
 * defaulting to null, and Orientation, a string. The constructor only loads the XAML layout.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.Controls;

public partial class HandoverImages : UserControl
{
	public static readonly DependencyProperty ImagesProperty =
	DependencyProperty.Register(nameof(Images),
		typeof(IEnumerable<string>),
		typeof(HandoverImages),
		new PropertyMetadata(null));

	public IEnumerable<string>? Images
	{
		get => (IEnumerable<string>?)GetValue(ImagesProperty);
		set => SetValue(ImagesProperty, value);
	}



	/// <summary>
	/// Orientation is stored as a string, not the Orientation enum; its default, nameof(...),
	/// evaluates to "Horizontal".
	/// </summary>
	public static readonly DependencyProperty OrientationProperty =
		DependencyProperty.Register(nameof(Orientation),
			typeof(string),
			typeof(HandoverImages),
			new PropertyMetadata(nameof(System.Windows.Controls.Orientation.Horizontal)));

	public string Orientation
	{
		get => (string)GetValue(OrientationProperty);
		set => SetValue(OrientationProperty, value);
	}

	public HandoverImages()
	{
		InitializeComponent();
	}

}
