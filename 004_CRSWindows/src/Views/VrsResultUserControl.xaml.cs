/*
 * Code-behind for the VRS result view; its constructor only loads the XAML markup and adds no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using ZXing;
using AForge.Video;
using com.fennozo.CRS.Windows.ViewModels;

namespace com.fennozo.CRS.Windows.Views;

/// <summary>
/// Interaction logic for VrsResultUserControl.xaml
/// </summary>
public partial class VrsResultUserControl : UserControl
{
    public VrsResultUserControl()
    {
        // Builds the element tree declared in the markup.
        InitializeComponent();
    }
}
