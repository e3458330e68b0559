/*
 * Search view that puts focus in the empty search box when it loads. It returns the results list
 * to its first item whenever the view model's SearchFilter changes.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for SearchUserControl.xaml
    /// </summary>
    public partial class SearchUserControl : UserControl
    {
        private readonly SearchViewModel viewModel;

        public SearchUserControl()
        {
            InitializeComponent();
            // DataContext must already be a SearchViewModel once InitializeComponent returns.
            // Otherwise the cast throws, or a null value fails on the next line.
            viewModel = (SearchViewModel)DataContext;
            viewModel.PropertyChanged += OnPropertyChanged;

            // The placeholder text is the localized SEARCH resource followed by an ellipsis.
            SearchBlock.Text = global::CRS.Fennozo.Resources.Windows.Resource.SEARCH + "...";
            this.Loaded += SearchUserControl_Loaded;
        }

        private void SearchUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SearchBox.Text))
            {
                SearchBox.Focus();
            }
        }

        private void ResetScrollPosition()
        {
            var results = resultsListBox.Items;
            // With no results there is no first item to scroll to, so nothing happens.
            if (results != null && !results.IsEmpty)
            {
                resultsListBox.ScrollIntoView(results[0]);
            }
        }

        /// <summary>
        /// Only SearchFilter changes reset the scroll. A new filter produces a new result list, and
        /// the previous scroll offset would be meaningless in it.
        /// </summary>
        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(viewModel.SearchFilter))
            {
                ResetScrollPosition();
            }
        }
    }
}
