/*
 * Holds the handover notes text for binding; Reset clears it to an empty string and Load replaces
 * it wholesale.
 */
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol
{
    public class AddNotesViewModel: ViewModelBase
    {
        private string _notes;

        public string Notes
        {
            get { return _notes; }
            // MvvmLight's Set raises PropertyChanged only when the new value differs from the
            // stored one.
            set { Set(ref _notes, value); }
        }

        public void Reset()
        {
            Notes = string.Empty;
        }

        public void Load(string notes)
        {
            Notes = notes;
        }
    }
}
