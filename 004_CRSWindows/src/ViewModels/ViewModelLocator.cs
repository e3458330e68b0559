/*
 * Resolves view models on demand from the application's dependency injection container. Each
 * property forwards to GetRequiredService on App.ServiceProvider, so the locator keeps no state of
 * its own and adds no caching. Whether two reads of a property return one shared instance or two
 * fresh ones depends only on the lifetime each type was registered with. App.ServiceProvider must
 * be built and assigned before any property is first read, since every getter dereferences it.
 */
using Microsoft.Extensions.DependencyInjection;
using com.fennozo.CRS.Windows.ViewModels;
using com.fennozo.CRS.Windows.ViewModels.ActivationViewModels;

namespace com.fennozo.CRS.Windows.ViewModels
{
    /// <summary>
    /// The class has no fields or constructor, so any number of locator instances behave
    /// identically; they all read the same static provider.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// The getter runs on every access, not once. If MainViewModel is registered as transient,
        /// two reads produce two separate objects whose state is not shared.
        /// </summary>
        public MainViewModel MainViewModel => App.ServiceProvider.GetRequiredService<MainViewModel>();

        public MainMenuViewModel MainMenuViewModel => App.ServiceProvider.GetRequiredService<MainMenuViewModel>();

        public ManualSelectionViewModel ManualSelectionViewModel => App.ServiceProvider.GetRequiredService<ManualSelectionViewModel>();

        public SettingsViewModel SettingsViewModel => App.ServiceProvider.GetRequiredService<SettingsViewModel>();

        public ManagementViewModel ManagementViewModel => App.ServiceProvider.GetRequiredService<ManagementViewModel>();

        /// <summary>
        /// Adding a view model takes two steps: register it with the container and add a matching
        /// property here. The property alone compiles, but GetRequiredService throws
        /// InvalidOperationException on first read when the type is not registered, rather than
        /// returning null.
        /// </summary>
        public LicencePlateSelectionViewModel LicencePlateSelectionViewModel => App.ServiceProvider.GetRequiredService<LicencePlateSelectionViewModel>();

        public VINCodeSelectionViewModel VINCodeSelectionViewModel => App.ServiceProvider.GetRequiredService<VINCodeSelectionViewModel>();

        public QRCodeSelectionViewModel QRCodeSelectionViewModel => App.ServiceProvider.GetRequiredService<QRCodeSelectionViewModel>();

        public CRSIDSelectionViewModel CRSIDSelectionViewModel => App.ServiceProvider.GetRequiredService<CRSIDSelectionViewModel>();

        public OEMIDSelectionViewModel OEMIDSelectionViewModel => App.ServiceProvider.GetRequiredService<OEMIDSelectionViewModel>();

        public VehicleFavouritesSelectionViewModel VehicleFavouritesSelectionViewModel => App.ServiceProvider.GetRequiredService<VehicleFavouritesSelectionViewModel>();

        public DispatchCenterResultsViewModel DispatchCenterResultsViewModel => App.ServiceProvider.GetRequiredService<DispatchCenterResultsViewModel>();

        public StartupViewModel StartupViewModel => App.ServiceProvider.GetRequiredService<StartupViewModel>();

        public DownloadViewModel DownloadViewModel => App.ServiceProvider.GetRequiredService<DownloadViewModel>();

        public DocumentViewerViewModel DocumentViewerViewModel => App.ServiceProvider.GetRequiredService<DocumentViewerViewModel>();

        public ContactViewModel ContactViewModel => App.ServiceProvider.GetRequiredService<ContactViewModel>();

        public VehicleGraphicViewModel VehicleGraphicViewModel => App.ServiceProvider.GetRequiredService<VehicleGraphicViewModel>();

        public VrsResultViewModel VrsResultViewModel => App.ServiceProvider.GetRequiredService<VrsResultViewModel>();

        public UpdateManagementViewModel UpdateManagementViewModel => App.ServiceProvider.GetRequiredService<UpdateManagementViewModel>();

        /// <summary>
        /// A failure to resolve one view model, for example a missing dependency in its
        /// constructor, surfaces only when this specific property is read; the other getters are
        /// unaffected because each resolves independently.
        /// </summary>
        public ActivationFailureViewModel ActivationFailureViewModel => App.ServiceProvider.GetRequiredService<ActivationFailureViewModel>();

        public ActivationSuccessfulViewModel ActivationSuccessfulViewModel => App.ServiceProvider.GetRequiredService<ActivationSuccessfulViewModel>();

        public AppModeSelectionViewModel AppModeSelectionViewModel => App.ServiceProvider.GetRequiredService<AppModeSelectionViewModel>();

        public ConnectionStateSelectionViewModel ConnectionStateSelectionViewModel => App.ServiceProvider.GetRequiredService<ConnectionStateSelectionViewModel>();

        public LicenceManagementViewModel LicenceManagementViewModel => App.ServiceProvider.GetRequiredService<LicenceManagementViewModel>();

        public LicenceTypeSelectionViewModel LicenceTypeSelectionViewModel => App.ServiceProvider.GetRequiredService<LicenceTypeSelectionViewModel>();

        public OfflineRenewalSingleSeatViewModel OfflineRenewalSingleSeatViewModel => App.ServiceProvider.GetRequiredService<OfflineRenewalSingleSeatViewModel>();

        public OfflineSingleSeatActivationViewModel OfflineSingleSeatActivationViewModel => App.ServiceProvider.GetRequiredService<OfflineSingleSeatActivationViewModel>();

        public OnlineActivationViewModel OnlineActivationViewModel => App.ServiceProvider.GetRequiredService<OnlineActivationViewModel>();

        public RenewalFailureViewModel RenewalFailureViewModel => App.ServiceProvider.GetRequiredService<RenewalFailureViewModel>();

        public RenewalSuccessfulViewModel RenewalSuccessfulViewModel => App.ServiceProvider.GetRequiredService<RenewalSuccessfulViewModel>();

        public UnsubscribeViewModel UnsubscribeViewModel => App.ServiceProvider.GetRequiredService<UnsubscribeViewModel>();

        public RegisteredDataViewModel RegisteredDataViewModel => App.ServiceProvider.GetRequiredService<RegisteredDataViewModel>();

        public UnsubscribeFailureViewModel UnsubscribeFailureViewModel => App.ServiceProvider.GetRequiredService<UnsubscribeFailureViewModel>();

        /// <summary>
        /// If these view models are registered as transient, any state they hold starts fresh on
        /// every read. Code that reads the property twice must not expect the second object to
        /// remember anything set on the first.
        /// </summary>
        public OCRViewModel OCRViewModel => App.ServiceProvider.GetRequiredService<OCRViewModel>();

        public BarCodeScannerViewModel BarCodeScannerViewModel => App.ServiceProvider.GetRequiredService<BarCodeScannerViewModel>();

        public VinOcrScannerViewModel VinOcrScannerViewModel => App.ServiceProvider.GetRequiredService<VinOcrScannerViewModel>();

        public SearchViewModel SearchViewModel => App.ServiceProvider.GetRequiredService<SearchViewModel>();

        /// <summary>
        /// The handover types are qualified with HandoverProtocol instead of being brought in by a
        /// using directive; C# resolves that prefix by searching from the enclosing namespace
        /// outward. The property name drops the prefix.
        /// </summary>
        public HandoverProtocol.HandoverOverviewViewModel HandoverOverviewViewModel
            => App.ServiceProvider.GetRequiredService<HandoverProtocol.HandoverOverviewViewModel>();

        public HandoverProtocol.HandoverFormViewModel HandoverFormViewModel
            => App.ServiceProvider.GetRequiredService<HandoverProtocol.HandoverFormViewModel>();

        public HandoverProtocol.SubmittedHandoverOverviewViewModel SubmittedHandoverOverviewViewModel
            => App.ServiceProvider.GetRequiredService<HandoverProtocol.SubmittedHandoverOverviewViewModel>();

        public HandoverProtocol.SubmittedHandoverViewModel SubmittedHandoverViewModel
            => App.ServiceProvider.GetRequiredService<HandoverProtocol.SubmittedHandoverViewModel>();

        public HandoverProtocol.AttachMediaViewModel AttachMediaViewModel
            => App.ServiceProvider.GetRequiredService<HandoverProtocol.AttachMediaViewModel>();

        public HandoverProtocol.AddNotesViewModel AddNotesViewModel
            => App.ServiceProvider.GetRequiredService<HandoverProtocol.AddNotesViewModel>();

        public HandoverProtocol.AddRecipientsViewModel AddRecipientsViewModel
            => App.ServiceProvider.GetRequiredService<HandoverProtocol.AddRecipientsViewModel>();

        /// <summary>
        /// The order of properties has no effect on resolution, since each getter is evaluated only
        /// when read; a new entry can be placed anywhere in the class.
        /// </summary>
        public MainMenuEditorViewModel MainMenuEditorViewModel => App.ServiceProvider.GetRequiredService<MainMenuEditorViewModel>();
    }
}
