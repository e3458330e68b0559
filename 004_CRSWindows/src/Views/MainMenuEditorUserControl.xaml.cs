/*
 * Code-behind for the main menu editor view; it only builds the view from its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for MainMenuEditorUserControl.xaml
    /// </summary>
    public partial class MainMenuEditorUserControl : UserControl
    {
        public MainMenuEditorUserControl()
        {
            InitializeComponent();
        }
    }
}
