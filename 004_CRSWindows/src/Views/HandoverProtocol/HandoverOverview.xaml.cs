/*
 * Code-behind for the handover overview view, with no logic beyond loading its XAML markup into
 * the control.
 */
using System.Windows;
using System.Windows.Controls;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol;

/// <summary>
/// Interaction logic for HandoverOverview.xaml
/// </summary>
public partial class HandoverOverview : UserControl
{
    public HandoverOverview()
    {
        // Creates the elements declared in the markup.
        InitializeComponent();
    }
}
