using com.fennozo.CRS.Windows.Controls;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for CRSIDSelectionUserControl.xaml
    /// </summary>
    public partial class CRSIDSelectionUserControl : UserControl
    {
        public CRSIDSelectionUserControl()
        {
            InitializeComponent();
            // Focus is requested on Loaded rather than in the constructor, because the entry
            // cannot take keyboard focus until it is in the visual tree.
            Loaded += CRSIDSelectionUserControl_Loaded;
        }

        private void CRSIDSelectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Move focus to the search entry if no search is present already.
            if (String.IsNullOrWhiteSpace(CrsIdEntry.Text))
            {
                CrsIdEntry.Focus();
            }
        }
    }
}
