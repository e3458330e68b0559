/*
 * Code-behind for the submitted handover view; the constructor loads its XAML markup and the class
 * adds no further logic.
 */
using System.Windows.Controls;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol;

/// <summary>
/// Interaction logic for SubmittedHandover.xaml
/// </summary>
public partial class SubmittedHandover : UserControl
{
    public SubmittedHandover()
    {
        InitializeComponent();
    }
}
