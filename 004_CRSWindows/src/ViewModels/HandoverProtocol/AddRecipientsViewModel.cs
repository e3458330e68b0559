using System.Linq;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol
{
    /// <inheritdoc />
    /// <summary>
    /// View model class for the Add recipients View in Handover Protocol.
    /// </summary>
    public class AddRecipientsViewModel : ViewModelBase
    {
        /// <inheritdoc />
        /// <summary>
        /// Initializes a new instance of the <see cref="T:com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.AddRecipientsViewModel" /> class.
        /// </summary>
        public AddRecipientsViewModel()
        {
            AddRecipientCommand = new RelayCommand(AddRecipient);
            AddRecentRecipientCommand = new RelayCommand<HandoverRecipientRecord>((HandoverRecipientRecord recipient) => AddRecentRecipient(recipient));
            RemoveRecipientCommand = new RelayCommand<string>((string emailAddress) => RemoveRecipient(emailAddress));
            ResetSearchFilterCommand = new RelayCommand(ClearInput);

            // This must exist before RecentRecipients is assigned, because that setter refreshes
            // this collection.
            FilteredRecentRecipients = new ObservableCollection<HandoverRecipientRecord>();
            RecentRecipients  = new List<HandoverRecipientRecord>();
            Recipients        = new ObservableCollection<RecipientSubmitModel>();
            RecipientInput    = string.Empty;

            PropertyChanged    += SearchViewModel_PropertyChanged;
        }

        /// <summary>
        /// Gets command to add a new recipient.
        /// </summary>
        /// <value>The add recipient command.</value>
        public RelayCommand AddRecipientCommand { get; }
        /// <summary>
        /// Gets or sets command to add a new recent recipient.
        /// </summary>
        /// <value>The add recent recipient command.</value>
        public RelayCommand<HandoverRecipientRecord> AddRecentRecipientCommand { get; }
        /// <summary>
        /// Gets command to remove a recipient.
        /// </summary>
        /// <value>The remove recipient command.</value>
        public RelayCommand<string> RemoveRecipientCommand { get; }
        /// <summary>
        /// Gets command to reset the search filter.
        /// </summary>
        /// <value>The reset search filter command.</value>
        public RelayCommand ResetSearchFilterCommand { get; }

        /// <summary>
        /// Gets list of recipients.
        /// </summary>
        /// <value>The recipients.</value>
        public ObservableCollection<RecipientSubmitModel> Recipients { get; }

        private IList<HandoverRecipientRecord> _recentRecipients;

        /// <summary>
        /// Gets or sets list of recent recipients.
        /// </summary>
        /// <value>The recent recipients.</value>
        public IList<HandoverRecipientRecord> RecentRecipients
        {
            get { return _recentRecipients; }
            set
            {
                _recentRecipients = value;
                UpdateFilteredRecentRecipients();
            }
        }

        private ObservableCollection<HandoverRecipientRecord> _filteredRecentRecipients;

        /// <summary>
        /// Gets or sets list of recent recipients filtered based on search input.
        /// </summary>
        /// <value>The filtered recent recipients.</value>
        public ObservableCollection<HandoverRecipientRecord> FilteredRecentRecipients
        {
            get { return _filteredRecentRecipients; }
            set { Set(ref _filteredRecentRecipients, value); }
        }

        private string _recipientInput;

        /// <summary>
        /// Gets or sets the recipient input.
        /// </summary>
        /// <value>The recipient input.</value>
        public string RecipientInput
        {
            get { return _recipientInput; }
            set { Set(ref _recipientInput, value); }
        }

        /// <summary>
        /// Trimmed and lowercased so typed input matches stored addresses regardless of surrounding
        /// spaces or case.
        /// </summary>
        private string _cleanRecipientInput => RecipientInput?.Trim().ToLower();

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            Recipients.Clear();
            ClearInput();
            // ClearInput refilters only when the input actually changes, so the explicit update
            // ensures cleared recipients reappear as suggestions.
            UpdateFilteredRecentRecipients();
            // Important to make UI update after clearing recipients, which doesn't happen automatically since the action is performed from code.
            CollectionViewSource.GetDefaultView(Recipients).Refresh();
        }

        /// <summary>
        /// Loads the specified recipients.
        /// </summary>
        /// <param name="recipients">The recipients.</param>
        public void Load(IEnumerable<RecipientSubmitModel> recipients)
        {
            // Previous recipients are dropped first. Loaded entries are not checked for duplicates
            // or address format.
            Reset();

            foreach (var recipient in recipients)
            {
                Recipients.Add(recipient);
            }
            // Refilter so loaded addresses no longer appear among the suggestions.
            UpdateFilteredRecentRecipients();
        }

        private void AddRecipient()
        {
            var cleanedInput = _cleanRecipientInput;

            if (!string.IsNullOrWhiteSpace(cleanedInput) && 
                Regex.IsMatch(cleanedInput, @"\S+\@\S+\.\S") &&
                !Recipients.Any(r => r.EmailAddress == cleanedInput))
            {
                Recipients.Add(new RecipientSubmitModel(cleanedInput));

                UpdateFilteredRecentRecipients();

                ClearInput();
            }
        }

        private void AddRecentRecipient(HandoverRecipientRecord recipient)
        {
            // There is no duplicate check here; this relies on suggestions already excluding
            // chosen addresses. The record's attachment preference is carried over.
            Recipients.Add(new RecipientSubmitModel(recipient.EmailAddress, recipient.RecipientAttachmentPreference));
            UpdateFilteredRecentRecipients();
        }

        private void SearchViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RecipientInput))
            {
                UpdateFilteredRecentRecipients();
            }
        }

        private void UpdateFilteredRecentRecipients()
        {
            // The query is deferred and is re-run by each loop below. It is a case-sensitive
            // substring match, capped at 10 suggestions.
            var newRecipients = RecentRecipients
                .Where(rr => rr.EmailAddress.Contains(_cleanRecipientInput) && !Recipients.Any(r => r.EmailAddress == rr.EmailAddress))
                .Take(10);

            // The collection is updated in place rather than replaced, so bindings keep the same
            // instance. ToArray is needed because Except reads the collection being modified.
            foreach (var freqRec in FilteredRecentRecipients.Except(newRecipients).ToArray())
            {
                FilteredRecentRecipients.Remove(freqRec);
            }

            // New matches are appended, so display order can differ from RecentRecipients order.
            foreach (var recipient in newRecipients.Except(FilteredRecentRecipients).ToArray())
            {
                FilteredRecentRecipients.Add(recipient);
            }
        }

        private void ClearInput()
        {
            RecipientInput = string.Empty;
        }


        private void RemoveRecipient(string emailAddress)
        {
            // Single throws if the address is absent or occurs more than once.
            var recipient = Recipients.Single(r => r.EmailAddress == emailAddress);
            Recipients.Remove(recipient);

            UpdateFilteredRecentRecipients();
            // Important to trigger UI update after clearing recipients, which doesn't happen automatically since the action is performed from code.
            CollectionViewSource.GetDefaultView(Recipients).Refresh();
        }
    }
}
