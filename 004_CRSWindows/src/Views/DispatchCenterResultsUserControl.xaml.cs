/*
 * Keeps the list's scroll position across a view-model refresh. RefreshStarted records the item
 * count and the vertical offset of the ScrollViewer inside selectionListBox. RefreshFinished
 * restores that offset, clamped to the new scrollable height, but only if the item count is
 * unchanged. Both handlers run on the UI dispatcher, and the view-model subscriptions are removed
 * on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.fennozo.CRS.Windows.Controls;
using com.fennozo.CRS.Windows.ViewModels;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for DispatchCenterResultsUserControl.xaml
    /// </summary>
    public partial class DispatchCenterResultsUserControl 
    {
        /// <summary>
        /// Offset captured at refresh start. It keeps its previous value, initially 0, when no
        /// ScrollViewer was found.
        /// </summary>
        private double _storedOffset;
        /// <summary>
        /// Item count at refresh start. A different count after the refresh means the old offset no
        /// longer fits the list, so it is not restored.
        /// </summary>
        private int _numberOfItems;
        private DispatchCenterResultsViewModel _viewModel;
        
        public DispatchCenterResultsUserControl()
        {
            // DataContext is read after InitializeComponent, so it must already be a
            // DispatchCenterResultsViewModel. Otherwise the cast or the event subscription throws.
            InitializeComponent();

            //Keep the scroll position across a refresh.
            _viewModel = (DispatchCenterResultsViewModel)DataContext;
            _viewModel.RefreshFinished += DCResults_RefreshFinished;
            _viewModel.RefreshStarted += DCResults_RefreshStarted;
            Unloaded += DispatchCenterResultsUserControl_Unloaded;
        }

        private void DispatchCenterResultsUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.RefreshFinished -= DCResults_RefreshFinished;
            _viewModel.RefreshStarted -= DCResults_RefreshStarted;
        }


        private void DCResults_RefreshFinished(object sender, EventArgs e)
        {
            // Invoke runs the body synchronously on the UI thread, because it reads and scrolls
            // visual elements that belong to that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var scrollViewer = FindScrollViewer(selectionListBox);
                if (scrollViewer != null && (_numberOfItems == selectionListBox.Items.Count)) {
                    // Math.Min clamps the restore: a stored 800 with a new ScrollableHeight of 600
                    // scrolls to 600.
                    scrollViewer.ScrollToVerticalOffset(Math.Min(_storedOffset, scrollViewer.ScrollableHeight));
                }    
            });
        }

        private void DCResults_RefreshStarted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var scrollViewer = FindScrollViewer(selectionListBox);
                _numberOfItems = selectionListBox.Items.Count;
                if (scrollViewer != null)
                {
                    _storedOffset = scrollViewer.VerticalOffset;
                }
            });
        }

        /// <summary>
        /// Depth-first search of the visual tree, the element itself included, that returns the
        /// first ScrollViewer found, or null if none is found.
        /// </summary>
        private ScrollViewer? FindScrollViewer(DependencyObject? dependencyObject)
        {
            if (dependencyObject is ScrollViewer)
            {
                return dependencyObject as ScrollViewer;
            }

            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
            {
                ScrollViewer? scrollViewer = FindScrollViewer(System.Windows.Media.VisualTreeHelper.GetChild(dependencyObject, i));
                if (scrollViewer != null)
                {
                    return scrollViewer;
                }
            }

            return null;
        }
    }
}
