/*
 * Code-behind that only builds the contact view from its markup through InitializeComponent and
 * adds no behaviour of its own.
 */
using com.fennozo.CRS.Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for ContactUserControl.xaml
    /// </summary>
    public partial class ContactUserControl : UserControl
    {
        public ContactUserControl()
        {
            InitializeComponent();
        }
    }
}
