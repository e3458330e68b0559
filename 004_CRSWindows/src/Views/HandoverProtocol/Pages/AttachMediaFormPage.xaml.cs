/*
 * Code-behind for the attach-media page; its constructor loads the page's XAML markup and the
 * class defines nothing else.
 */
using System.Windows.Controls;
using Microsoft.Win32;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.Pages;

/// <summary>
/// Interaction logic for AttachMediaFormPage.xaml
/// </summary>
public partial class AttachMediaFormPage : UserControl
{
    public AttachMediaFormPage()
    {
        InitializeComponent();
    }
}
