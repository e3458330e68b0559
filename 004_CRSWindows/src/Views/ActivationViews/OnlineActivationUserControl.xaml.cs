/*
 * Code-behind for the online activation control; when it loads, an empty licence code box receives
 * keyboard focus so the user can type straight away.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews;

/// <summary>
/// Interaction logic for OnlineActivationUserControl.
/// </summary>
[SuppressMessage("Reliability", "CA2007: Consider calling ConfigureAwait on the awaited task")]
public partial class OnlineActivationUserControl : UserControl
{
    public OnlineActivationUserControl()
    {
        InitializeComponent();
        Loaded += OnlineActivationUserControl_Loaded;
    }

    private void OnlineActivationUserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // A box that already holds text is not focused.
        if (string.IsNullOrWhiteSpace(LicenceCodeEntry.Text))
        {
            LicenceCodeEntry.Focus();
        }
    }
}
