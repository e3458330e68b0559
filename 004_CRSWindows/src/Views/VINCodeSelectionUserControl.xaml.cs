/*
 * Gives keyboard focus to the VIN entry box once the control has loaded, so an empty field can be
 * typed into at once.
 */
using System.Windows;
using System.Windows.Controls;
using com.fennozo.CRS.Windows.ViewModels;

namespace com.fennozo.CRS.Windows.Views;

/// <summary>
/// Interaction logic for VINCodeSelectionUserControl.xaml
/// </summary>
public partial class VINCodeSelectionUserControl : UserControl
{
    public VINCodeSelectionUserControl()
    {
        InitializeComponent();

        // Focus is requested on Loaded, when the box is part of the displayed tree and can take
        // it.
        Loaded += VINCodeSelectionUserControl_Loaded;
    }

    private void VINCodeSelectionUserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Whitespace-only text counts as empty; a box that already holds a value is left
        // unfocused.
        if (string.IsNullOrWhiteSpace(VinCodeEntry.Text))
        {
            VinCodeEntry.Focus();
        }
    }
}
