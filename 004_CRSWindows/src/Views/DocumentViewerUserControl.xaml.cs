/*
 * Scrolls the document view back to the top whenever the previous or next page button is clicked,
 * so each new page starts at its beginning.
 */
using com.fennozo.CRS.Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for DocumentViewerUserControl.xaml
    /// </summary>
    public partial class DocumentViewerUserControl : UserControl
    {
        public DocumentViewerUserControl()
        {
            InitializeComponent();
            PreviousButtton.Click += DocumentPageChanged;
            NextButton.Click += DocumentPageChanged;
        }

        private void DocumentPageChanged(object sender, EventArgs e)
        {
            scrollViewer.ScrollToTop();
        }
    }
}
