/*
 * Code-behind for the submitted handover overview; its constructor only loads the XAML markup and
 * defines no other behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol;

/// <summary>
/// Interaction logic for SubmittedHandoverOverview.xaml
/// </summary>
public partial class SubmittedHandoverOverview : UserControl
{
    public SubmittedHandoverOverview()
    {
        InitializeComponent();
    }
}
