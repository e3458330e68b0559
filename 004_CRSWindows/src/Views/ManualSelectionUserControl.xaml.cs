/*
 * Scrolls the vehicle selection list back to its first item whenever the view model reports a new
 * FilteredVehicleList, using a PropertyChanged subscription set up in the constructor.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.fennozo.CRS.Windows.Controls;
using com.fennozo.CRS.Windows.ViewModels;

namespace com.fennozo.CRS.Windows.Views
{
    public partial class ManualSelectionUserControl : UserControl
    {
        public ManualSelectionUserControl()
        {
            InitializeComponent();

            var viewModel = (ManualSelectionViewModel)this.DataContext;
            viewModel.PropertyChanged += OnPropertyChanged;
        }

        private void ResetScrollPosistion()
        {
            // The empty check is needed because items[0] would fail on an empty list, and a null
            // Items collection is skipped as well.
            if (this.selectionListBox.Items is {} items && !items.IsEmpty)
            {
                // Scroll back to top
                this.selectionListBox.ScrollIntoView(items[0]);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ManualSelectionViewModel.FilteredVehicleList))
            {
                ResetScrollPosistion();
            }
        }
    }
}
