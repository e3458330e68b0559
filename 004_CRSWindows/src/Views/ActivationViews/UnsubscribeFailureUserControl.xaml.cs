/*
 * Code-behind for the unsubscribe failure view; its constructor only builds the content defined in
 * XAML and adds no behavior.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views.ActivationViews;

/// <summary>
/// Interaction logic for UnsubscribeFailureUserControl.
/// </summary>
[SuppressMessage("Reliability", "CA2007: Consider calling ConfigureAwait on the awaited task")]
public partial class UnsubscribeFailureUserControl : UserControl
{
    public UnsubscribeFailureUserControl()
    {
        InitializeComponent();
    }
}
