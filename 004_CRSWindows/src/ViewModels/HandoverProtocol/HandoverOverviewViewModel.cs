/*
 * Lists handover form templates and the user's unfinished drafts. Forms starts as a copy of the
 * protocol service's form collection and is kept in step through that collection's
 * CollectionChanged event. LoadingCommand asks the service to sync, which can raise those events.
 * Drafts in ActiveForms are added or replaced on a HANDOVER_DRAFT_SHELVED message, and removed on
 * HANDOVER_FORM_SUBMITTED or by the delete command. Starting or continuing a form is passed on as
 * a messenger message.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;

public class HandoverOverviewViewModel : ViewModelBase
{
    private readonly IHandoverProtocolService _handoverProtocolService;
    private readonly ICRSMediatorService _crsMediatorService;
    private bool _isBusy;

    private List<FormRootNode> _forms;
    public RelayCommand LoadingCommand { get; }
    public RelayCommand UnloadingCommand { get; }
    
    public RelayCommand<FormRootNode> StartNewFormCommand { get; }
    public RelayCommand<FormStatusModel> ContinueActiveFormCommand { get; }
    public RelayCommand<FormStatusModel> DeleteActiveFormCommand { get; }
    public RelayCommand NavigateToSubmittedFormsCommand { get; }
    
    public bool IsBusy
    {
        get => _isBusy;
        set => Set(ref _isBusy, value);
    }
    public List<FormRootNode> Forms
    {
        get => _forms;
        set => Set(ref _forms, value);
    }
    public ObservableCollection<FormStatusModel> ActiveForms { get; private set; }
    
    public HandoverOverviewViewModel(IHandoverProtocolService handoverProtocolService,
        ICRSMediatorService crsMediatorService)
    {
        _handoverProtocolService = handoverProtocolService;
        _crsMediatorService = crsMediatorService;
        
        LoadingCommand  = new RelayCommand(async () => await LoadAsync(), false);
        
        Forms = _handoverProtocolService.Forms.ToList();
        ActiveForms = new ObservableCollection<FormStatusModel>();
        // The handler is subscribed after Forms is filled, so the copy and later change events
        // start from the same contents.
        _handoverProtocolService.Forms.CollectionChanged += OnHandoverFormsChanged;
        
        StartNewFormCommand = new RelayCommand<FormRootNode>(form => StartForm(form));
        ContinueActiveFormCommand = new RelayCommand<FormStatusModel>(form => ContinueActiveForm(form));
        DeleteActiveFormCommand = new RelayCommand<FormStatusModel>(form => DeleteActiveForm(form.Id));
        
        NavigateToSubmittedFormsCommand = new RelayCommand(() =>
        {
            _crsMediatorService.Notify("GoToHandoverSubmittedFormsOverview", null);
        });
        
        // Register to form status changes...
        MessengerInstance.Register<GenericMessage<FormStatusModel>>(this, "HANDOVER_DRAFT_SHELVED",
            m => SaveActiveForm(m.Content));
        
        // A handler receives a message only when both the token and the GenericMessage content
        // type match.
        MessengerInstance.Register<GenericMessage<string>>(this, "HANDOVER_FORM_SUBMITTED",
            m => DeleteActiveForm(m.Content));
    }
    
    private void SaveActiveForm(FormStatusModel formStatusModel)
    {
        // Works as an upsert by Id: an existing draft is removed and the new status appended, so a
        // re-shelved draft moves to the end. Within this class each Id therefore appears at most
        // once, which SingleOrDefault relies on.
        var form = ActiveForms.SingleOrDefault(f => f.Id == formStatusModel.Id);
        if (form != null)
        {
            ActiveForms.Remove(form);
        }
        ActiveForms.Add(formStatusModel);
    }
    
    private void StartForm(FormRootNode form)
    {
        // The DeepClone result is sent, not the entry from Forms, so the listed template instance
        // itself is not handed on.
        var newForm = form.DeepClone();
        MessengerInstance.Send(new GenericMessage<FormRootNode>(newForm), "HANDOVER_START_NEW_FORM");
    }
    
    private void ContinueActiveForm(FormStatusModel form)
    {
        MessengerInstance.Send(new GenericMessage<FormStatusModel>(form), "HANDOVER_CONTINUE_DRAFT");
    }
    
    private void DeleteActiveForm(string formInstanceId)
    {
        var form = ActiveForms.SingleOrDefault(f => f.Id == formInstanceId);
        if (form != null)
        {
            ActiveForms.Remove(form);
        }
    }
    
    private void OnHandoverFormsChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        
        // A reset clears the list first; any items carried in the same event are then applied
        // below.
        if (args.Action == NotifyCollectionChangedAction.Reset)
        {
            Forms.Clear();
        }

        if (args.OldItems != null)
        {
            // Old items are removed before new ones are appended, so position is lost. For
            // example, moving C to the front of [A, B, C] still leaves [A, B, C].
            foreach (FormRootNode form in args.OldItems)
            {
                Forms.Remove(form);
            }
        }

        if (args.NewItems != null)
        {
            foreach (FormRootNode form in args.NewItems)
            {
                Forms.Add(form);
            }
        }

        // List<T> raises no change events, so a new list is assigned; the new reference makes Set
        // raise PropertyChanged for Forms.
        Forms = Forms.ToList();
    }

    private async Task LoadAsync()
    {
        IsBusy = true;
        try
        {
            // The synced forms reach Forms through CollectionChanged, not through a return value.
            // Errors are only written to debug output, and IsBusy is cleared in finally either
            // way.
            await _handoverProtocolService.SyncForms();
        }
        catch (Exception e)
        {
            System.Diagnostics.Debug.WriteLine(e);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
