/*
 * Code-behind for the handover form view; it adds no logic beyond loading its XAML, so the form's
 * behaviour lives in the markup and its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;
using com.fennozo.CRS.Windows.Views.HandoverProtocol.Pages;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol;

/// <summary>
/// Interaction logic for HandoverForm.xaml
/// </summary>
public partial class HandoverForm : UserControl
{
    public HandoverForm()
    {
        // Builds the element tree declared in the markup.
        InitializeComponent();
    }
}
