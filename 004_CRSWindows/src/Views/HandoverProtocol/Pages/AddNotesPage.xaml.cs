/*
 * Code-behind for the add-notes page; its constructor only loads the page's XAML markup.
 */
using System.Windows.Controls;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.Pages;

/// <summary>
/// Interaction logic for AddNotesPage.xaml
/// </summary>
public partial class AddNotesPage : UserControl
{
    public AddNotesPage()
    {
        InitializeComponent();
    }
}
