/*
 * Code-behind for the vehicle favourites selection view, doing nothing beyond loading its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for VehicleFavouritesSelectionUserControl.xaml
    /// </summary>
    public partial class VehicleFavouritesSelectionUserControl : UserControl
    {
        public VehicleFavouritesSelectionUserControl()
        {
            InitializeComponent();
        }
    }
}
