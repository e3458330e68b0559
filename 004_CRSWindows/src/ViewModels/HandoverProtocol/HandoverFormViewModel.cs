/*
 * Drives a multi-page handover form: it builds the page list, tracks the current page, shelves an
 * unfinished form as a draft and submits a finished one. A new form arrives through the
 * HANDOVER_START_NEW_FORM message and a draft through HANDOVER_CONTINUE_DRAFT, and both reset or
 * refill the child view models for pictures, notes and recipients. On unload, a dirty form that
 * was not submitted is sent out as a HANDOVER_DRAFT_SHELVED message. Submitting merges recipient
 * usage counts into a file in the data folder, passes form, recipients, notes and pictures to the
 * handover service, then requests the main menu and announces the submitted instance id.
 */
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.Pages;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRSSubscription.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol
{
    public class HandoverFormViewModel : ViewModelBase
    {
        //Parent services
        private readonly IHandoverProtocolService _handoverProtocolService;
        private readonly AttachMediaViewModel _attachMediaViewModel;
        private readonly AddRecipientsViewModel _addRecipientsViewModel;
        private readonly AddNotesViewModel _addNotesViewModel;
        private readonly IDeviceHelperFunctions _deviceHelperFunctions;
        private readonly IFileSystemService _fileSystemService;
        private readonly ICRSMediatorService _crsMediatorService;
        /// <summary>
        /// File name, under the device data folder, where recent recipients and their use counts
        /// are serialized.
        /// </summary>
        private readonly string _recipientStorageFileName = "handoverrecipients";

        //Paging
        public ObservableCollection<IHandoverFormPage> Pages { get; set; }
        private int _currentPageIndex;
        /// <summary>
        /// The setter also raises change notifications for the three properties derived from the
        /// index. Navigation has to go through it for the page display to update.
        /// </summary>
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set
            {
                Set(ref _currentPageIndex, value);
                RaisePropertyChanged(nameof(CurrentPage));
                RaisePropertyChanged(nameof(CurrentPageIsLastPage));
                RaisePropertyChanged(nameof(CurrentPageNumber));
            }
        }
        public int CurrentPageNumber => _currentPageIndex + 1;
        /// <summary>
        /// Example: a form with three content nodes has six pages, indices 0 to 5. Index 5 is the
        /// last page, and CurrentPageNumber there is 6.
        /// </summary>
        public bool CurrentPageIsLastPage => _currentPageIndex == Pages.Count - 1;
        /// <summary>
        /// Throws if Pages is still null, as before any form is started, or if the index is out of
        /// range.
        /// </summary>
        public IHandoverFormPage CurrentPage => Pages[_currentPageIndex];

        //VM Data
        public FormRootNode Form { get; set; }
        //Use to store recipient data into the file system
        private IList<HandoverRecipientRecord> _recentRecipients;

        /// <summary>
        /// Identifies this form run: a new GUID for a new form, or the id kept from a loaded draft.
        /// It is reused when shelving and in the submitted message.
        /// </summary>
        private string _currentFormInstanceId;

        //Command definitions
        public RelayCommand OnSubmitCommand { get; }
        public RelayCommand OnNextPageCommand { get; }
        public RelayCommand OnPreviousPageCommand { get; }
        public RelayCommand LoadingCommand { get; }
        public RelayCommand UnloadingCommand { get; }

        /// <summary>
        /// Set after a successful submission so Dispose does not shelve the form as a draft.
        /// Dispose clears it again afterwards.
        /// </summary>
        private bool _submitted;
        public HandoverFormViewModel(

            IHandoverProtocolService handoverProtocolService,
            AttachMediaViewModel attachMediaViewModel,
            AddRecipientsViewModel addRecipientsViewModel,
            AddNotesViewModel addNotesViewModel,
            IDeviceHelperFunctions deviceHelperFunctions,
            IFileSystemService fileSystemService,
            ICRSMediatorService crsMediatorService
            )
        {
            _handoverProtocolService = handoverProtocolService;
            _attachMediaViewModel = attachMediaViewModel;
            _addRecipientsViewModel = addRecipientsViewModel;
            _addNotesViewModel = addNotesViewModel;
            _deviceHelperFunctions = deviceHelperFunctions;
            _fileSystemService = fileSystemService;
            _crsMediatorService = crsMediatorService;
            OnSubmitCommand = new RelayCommand(async () => await Submit());
            OnNextPageCommand = new RelayCommand(async () => await NextPage());
            OnPreviousPageCommand = new RelayCommand(() => PreviousPage());
            LoadingCommand = new RelayCommand(Initialize);
            UnloadingCommand = new RelayCommand(Dispose);
            _recentRecipients = new List<HandoverRecipientRecord>();
            // Both registrations last for the life of this instance. Each message replaces
            // whatever form is currently held.
            MessengerInstance.Register<GenericMessage<FormStatusModel>>(this, "HANDOVER_CONTINUE_DRAFT", m => LoadFormDraft(m.Content));
            MessengerInstance.Register<GenericMessage<FormRootNode>>(this, "HANDOVER_START_NEW_FORM", m => StartNewForm(m.Content));
        }
        /// <summary>
        /// Sends the form title as message content, with the page view model id as sender, only
        /// once a form has been set.
        /// </summary>
        private void Initialize()
        {
            if (Form != null)
            {
                MessengerInstance.Send(new GenericMessage<string>(PageViewModelID.HANDOVER_FORM_VIEWMODEL, Form.Title));
            }
        }
        public void Dispose()
        {
            //If not already submitted, set interrupted form as draft
            if (IsDirty() && !_submitted)
            {
                // The lists are copied with ToList, but the picture objects, the recipient items
                // and the Form object are the same instances the view models hold.
                var formStatus = new FormStatusModel
                {
                    Id = _currentFormInstanceId,
                    CurrentPageIndex = _currentPageIndex,
                    Form = Form,
                    Pictures = _attachMediaViewModel.Pictures.ToList(),
                    Notes = _addNotesViewModel.Notes,
                    Recipients = _addRecipientsViewModel.Recipients.ToList()
                };
                MessengerInstance.Send(new GenericMessage<FormStatusModel>(formStatus), "HANDOVER_DRAFT_SHELVED");
            }
            if (_submitted)
            {
                // Clearing the flag lets a later form in this same instance be shelved as a draft
                // again.
                _submitted = false;
            }
        }
        /// <summary>
        /// Reads the file first, so counts add to those already stored. Example: the stored record
        /// for recipient A has 2 uses; submitting A and new recipient B gives A 3 and B 1, and each
        /// takes the latest attachment preference.
        /// </summary>
        private void StoreRecipientsOnFileSystem(IEnumerable<RecipientSubmitModel> recipients)
        {
            ReadRecipientsFromFileSystem();
            //Update recent recipients depending on if they are already in file
            //Just increase count if already present, add to list otherwise
            foreach (var recipient in recipients)
            {
                // Addresses are matched by exact string equality. SingleOrDefault throws if the
                // list already holds the same address twice.
                var oldEntry = _recentRecipients.SingleOrDefault(r => r.EmailAddress == recipient.EmailAddress);
                //If no existing record, add new one with 1 use count
                if (oldEntry == null)
                {
                    _recentRecipients.Add(new HandoverRecipientRecord
                    {
                        EmailAddress = recipient.EmailAddress,
                        TimesUsed = 1,
                        RecipientAttachmentPreference = recipient.AttachmentPreference
                    });
                }
                else
                {
                    oldEntry.TimesUsed++;
                    oldEntry.RecipientAttachmentPreference = recipient.AttachmentPreference;
                }
            }
            var folderPath = _deviceHelperFunctions.GetDataFolderPath();
            // The whole merged list is written back, replacing the previous file content.
            _fileSystemService.SerializeToFile(folderPath + "/" + _recipientStorageFileName, _recentRecipients);
        }

        /// <summary>
        /// A missing file, or a null or empty list read from it, leaves _recentRecipients
        /// unchanged. Only a non-empty list replaces it.
        /// </summary>
        private void ReadRecipientsFromFileSystem()
        {
            var filePath = _deviceHelperFunctions.GetDataFolderPath() + "/" + _recipientStorageFileName;
            var fileExists = _fileSystemService.FileExists(filePath);
            if (!fileExists)
            {
                return;
            }
            try
            {
                // If deserializing throws a JsonException, the file is deleted and the in-memory
                // list is kept, so the next save writes a fresh file.
                var recipientRecords = _fileSystemService.DeserializeFromFile<IList<HandoverRecipientRecord>>(filePath);
                var readRecordsExist = recipientRecords != null && recipientRecords.Any();
                if (!readRecordsExist)
                {
                    return;
                }
                _recentRecipients = recipientRecords;
            }
            catch (JsonException)
            {
                //Delete corrupted file
                _fileSystemService.DeleteFile(filePath);
            }
        }

        /// <summary>
        /// The page index goes straight into the field, bypassing the setter, so only the
        /// notifications raised below are sent, "Content" among them by literal name. The child
        /// view models are then refilled from the draft.
        /// </summary>
        private void LoadFormDraft(FormStatusModel formStatus)
        {
            Form = formStatus.Form;
            // Content pages come first, followed by the fixed attach, notes and recipients pages,
            // so the recipients page is always the last one.
            Pages = new ObservableCollection<IHandoverFormPage>(Form.Contents.Select(c => new FormStructureNodePage(c)))
            {
                new AttachMediaPage(),
                new AddNotesPage(),
                new AddRecipientsPage()
            };
            _currentFormInstanceId = formStatus.Id;
            _currentPageIndex = formStatus.CurrentPageIndex;
            RaisePropertyChanged(nameof(CurrentPageIsLastPage));
            RaisePropertyChanged("Content");
            _attachMediaViewModel.Load(formStatus.Pictures);
            _addNotesViewModel.Load(formStatus.Notes);
            _addRecipientsViewModel.Load(formStatus.Recipients);
        }
        /// <summary>
        /// Recipients are read from the file before the list is handed over, so autosuggest sees
        /// the stored addresses. The page index is reset through the field, as for drafts.
        /// </summary>
        public void StartNewForm(FormRootNode form)
        {
            //Fetch all recently used recipents for autosuggest
            ReadRecipientsFromFileSystem();
            // The child view model receives this same list instance. A later read that assigns a
            // new list to _recentRecipients does not reach it.
            _addRecipientsViewModel.RecentRecipients = _recentRecipients;
            _currentFormInstanceId = System.Guid.NewGuid().ToString();
            Form = form;
            //The selected form contents are being made into individual pages using the structure node view model
            //Then, extra pages according to the master old form (Notes, Attachments, Recipients) are added.
            Pages = new ObservableCollection<IHandoverFormPage>(form.Contents.Select(c => new FormStructureNodePage(c)))
                {
                    new AttachMediaPage(),
                    new AddNotesPage(),
                    new AddRecipientsPage()
                };
            _attachMediaViewModel.Reset();
            _addNotesViewModel.Reset();
            _addRecipientsViewModel.Reset();
            _currentPageIndex = 0;
            RaisePropertyChanged(nameof(CurrentPageIsLastPage));
        }

        public async Task NextPage()
        {
            // On the last page, Next means Submit. With no recipients, Submit returns at once and
            // the user stays on that page.
            if (!CurrentPageIsLastPage)
            {
                CurrentPageIndex++;
                return;
            }
            await Submit();
        }
        public void PreviousPage()
        {
            // The index never goes below 0, so Previous on the first page has no effect.
            if (CurrentPageIndex > 0)
            {
                CurrentPageIndex--;

            }
        }
        public bool IsDirty()
        {
            // True when the form reports changes, or when any picture, any recipient or non-blank
            // notes exist. Notes made only of whitespace do not count.
            return (Form != null && Form.IsDirty()) || _attachMediaViewModel.Pictures.Any() || _addRecipientsViewModel.Recipients.Any() || !string.IsNullOrWhiteSpace(_addNotesViewModel.Notes);
        }
        public async Task Submit()
        {
            // This is a deferred query over Pictures, evaluated only when the service enumerates
            // it.
            var pictureData = _attachMediaViewModel.Pictures.Select(p => p.Data);
            var recipients = _addRecipientsViewModel.Recipients;
            var notesContent = _addNotesViewModel.Notes;
            var recipientsDefined = recipients.Any();
            //If the form has recipients, submit it
            if (!recipientsDefined)
            {
                return;
            }
            StoreRecipientsOnFileSystem(recipients);
            await _handoverProtocolService.SubmitForm(Form, recipients, notesContent, pictureData);

            // The flag is set before the main menu is requested, so any later Dispose does not
            // shelve the submitted form.
            _submitted = true;
            _crsMediatorService.Notify("GoToMainMenu");
            // Carries the same instance id that a shelved draft of this run would hold.
            MessengerInstance.Send(new GenericMessage<string>(_currentFormInstanceId), "HANDOVER_FORM_SUBMITTED");
        }
    }
}
