/*
 * A titled command entry with a loading flag for bound views. Only IsLoading raises
 * PropertyChanged; Title and Command do not notify when replaced.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Command;

namespace com.fennozo.CRS.Windows.Models
{
    public class ManagementItem : INotifyPropertyChanged
    {
        private bool _isLoading;
        public string Title { get; set; }
        public RelayCommand Command { get; set; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Raises the event on every assignment, even when the value does not change.
                _isLoading = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in "IsLoading" when called from that setter.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
