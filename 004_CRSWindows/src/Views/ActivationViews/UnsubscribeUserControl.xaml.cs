/*
 * Code-behind for the unsubscribe view; it only builds the content defined in XAML, with no logic
 * of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews;

/// <summary>
/// Interaction logic for UnsubscribeUserControl.
/// </summary>
[SuppressMessage("Reliability", "CA2007: Consider calling ConfigureAwait on the awaited task")]
public partial class UnsubscribeUserControl : UserControl
{
    public UnsubscribeUserControl()
    {
        InitializeComponent();
    }
}
