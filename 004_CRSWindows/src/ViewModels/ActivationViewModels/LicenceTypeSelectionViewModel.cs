/*
 * Offers offline licence types for activation and routes the user onward when one is picked.
 * Running LoadingCommand fills the selection list, which holds one single-seat entry. Assigning a
 * new SelectedCrsOfflineMode stores it and passes it to NavigateTo. NavigateTo sends a mediator
 * notification for single-seat modes.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRSSubscription;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
    public class LicenceTypeSelectionViewModel : ViewModelBase
    {
        private readonly ILogger<LicenceTypeSelectionViewModel> _logger;
        private readonly Services.ICRSMediatorService _crsMediatorService;

        /// <summary>
        /// Stays null until LoadingCommand runs Initialize.
        /// </summary>
        private List<OfflineMode> _crsOfflineActivationSelection;
        private OfflineMode _selectedCrsOfflineMode;

        public LicenceTypeSelectionViewModel(
            ILogger<LicenceTypeSelectionViewModel> logger,
            Services.ICRSMediatorService crsMediatorService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));
            // Initialize is not called here, so the view must execute LoadingCommand before the
            // list has items.
            LoadingCommand = new RelayCommand(Initialize);
        }

        public List<OfflineMode> CRSOfflineActivationSelection
        {
            get => _crsOfflineActivationSelection;
            set => Set(ref _crsOfflineActivationSelection, value);
        }

        public OfflineMode SelectedCrsOfflineMode
        {
            get => _selectedCrsOfflineMode;
            set
            {
                // Assigning the current value again does nothing, so it neither raises a change
                // nor sends a second notification.
                if (value != _selectedCrsOfflineMode)
                {
                    Set(ref _selectedCrsOfflineMode, value);
                    NavigateTo(_selectedCrsOfflineMode);
                }
            }
        }

        public RelayCommand LoadingCommand { get; }

        private void NavigateTo(OfflineMode selectedOfflineMode)
        {
            // A null selection or any other licence type sends nothing.
            if (selectedOfflineMode?.CrsLicenseType is LicenseType.SINGLESEAT)
            {
                _crsMediatorService.Notify("GoToOfflineSingleseatActivation");
            }
        }

        private void Initialize()
        {
            // Each run builds new instances, so an earlier selection is not an element of the new
            // list.
            CRSOfflineActivationSelection = new List<OfflineMode>()
            {
                new OfflineMode()
                {
                    CrsLicenseType = LicenseType.SINGLESEAT,
                    Title = global::CRS.Fennozo.Resources.Windows.Resource.LICENSE_TYPE_SINGLE_SEAT.ToUpper(),
                    Description = global::CRS.Fennozo.Resources.Windows.Resource.LICENSE_TYPE_SINGLE_SEAT_DESCRIPTION
                }
            };
        }
    }
}
