/*
 * Code-behind for the add-recipients page; its constructor only loads the page's XAML markup, and
 * the class adds no members.
 */
using System.Net.NetworkInformation;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.Pages;

/// <summary>
/// Interaction logic for AddRecipientsPage.xaml
/// </summary>
public partial class AddRecipientsPage
{
    public AddRecipientsPage()
    {
        InitializeComponent();
    }
}
