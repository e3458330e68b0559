/*
 * Code-behind for the offline single-seat licence entry control; its only logic puts keyboard
 * focus in the licence code box when the control loads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews;

/// <summary>
/// Interaction logic for OfflineSingleSeatActivationUserControl.
/// </summary>
[SuppressMessage("Reliability", "CA2007: Consider calling ConfigureAwait on the awaited task")]
public partial class OfflineSingleSeatActivationUserControl : UserControl
{
    public OfflineSingleSeatActivationUserControl()
    {
        InitializeComponent();
        Loaded += OfflineSingleSeatActivationUserControl_Loaded;
    }

    private void OfflineSingleSeatActivationUserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Focus moves only while the box is blank, so a code already filled in does not take
        // focus.
        if (string.IsNullOrWhiteSpace(LicenceCodeEntry.Text))
        {
            LicenceCodeEntry.Focus();
        }
    }
}
