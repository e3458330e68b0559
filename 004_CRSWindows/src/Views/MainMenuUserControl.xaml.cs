/*
 * Code-behind for the main menu view; it only builds the view from its markup through
 * InitializeComponent and adds no behaviour of its own.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for MainMenuUserControl.xaml
    /// </summary>
    public partial class MainMenuUserControl : UserControl
    {
        public MainMenuUserControl()
        {
            InitializeComponent();
        }
    }
}
