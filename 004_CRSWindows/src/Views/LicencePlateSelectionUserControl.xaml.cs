/*
 * Moves keyboard focus between a region-code box and a licence-plate box, and copies the list's
 * selection into the view model. On load, focus goes to the first visible empty entry. A region
 * code reaching two characters moves focus to the plate box, and Backspace in an empty plate box
 * moves it back. A selection the view model already holds is scrolled into view during
 * construction.
 */
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.Extension;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for LicencePlateSelectionUserControl.xaml
    /// </summary>
    public partial class LicencePlateSelectionUserControl : UserControl
    {
        LicencePlateSelectionViewModel viewModel;

        public LicencePlateSelectionUserControl()
        {
            InitializeComponent();

            // DataContext must already be a LicencePlateSelectionViewModel after
            // InitializeComponent; every handler below uses this reference.
            viewModel = (LicencePlateSelectionViewModel)DataContext;

            RegionCodeEntry.TextChanged += RegionCodeEntry_TextChanged;
            LicensePlateEntry.PreviewKeyDown += LicensePlateEntry_PreviewKeyDown;

            selectionListBox.SelectionChanged += selectionListBox_SelectedIndexChanged;

            if (viewModel.SelectedItem != null)
            {
                selectionListBox.ScrollIntoView(viewModel.SelectedItem);
            }

            Loaded += LicencePlateSelectionUserControl_Loaded;
        }

        private void LicencePlateSelectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Move focus to the license plate entry if no search is present already.
            if (RegionCodeEntry.IsVisible && String.IsNullOrWhiteSpace(RegionCodeEntry.Text)&& String.IsNullOrWhiteSpace(LicensePlateEntry.Text))
            {
                // The region box gets focus only if both entries are empty; a filled plate alone
                // blocks it.
                RegionCodeEntry.Focus();
            }
            else if(!RegionCodeEntry.IsVisible && String.IsNullOrWhiteSpace(LicensePlateEntry.Text))
            {
                LicensePlateEntry.Focus();
            }
        }


        private void RegionCodeEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every change, so focus jumps whenever the length becomes exactly 2, for
            // example when typing the second character or deleting from 3 to 2.
            if(RegionCodeEntry.Text.Length == 2)
            {
                LicensePlateEntry.Focus();
            }
        }

        private void LicensePlateEntry_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown sees Back before the box handles it, so Backspace in an empty plate
            // box returns focus to a visible region box.
            if ((RegionCodeEntry.IsVisible && String.IsNullOrEmpty(LicensePlateEntry.Text) && (e.Key == Key.Back)))
            {
                RegionCodeEntry.Focus();
            }
        }

        private void selectionListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast allows null, so clearing the list selection also clears the view model's
            // SelectedItem.
            viewModel.SelectedItem = (Models.VRSSelectionItem?)selectionListBox.SelectedItem;
        }
    }
}
