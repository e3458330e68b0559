/*
 * Wraps one stored vehicle favourite together with its resolved vehicle and a licence flag, so a
 * list can show it. The text shown comes from the vehicle, and SelectionMethod labels whether it
 * was chosen by registration number, by VIN or by hand. IsMarkedToDelete is the only value that
 * changes after construction, and it raises PropertyChanged only when the value really changes.
 */
using System.ComponentModel;
using com.fennozo.CRS.Windows.Models;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRSGlobals.Models;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public class VehicleFavouriteViewModel : INotifyPropertyChanged
    {
        private VehicleFavouriteModel _vehicleFavouriteModel;
        private string _description;
        private bool _isMarkedToDelete;

        public VehicleFavouriteViewModel(VehicleFavouriteModel vehicleFavouriteModel, CRSGlobals.Models.Vehicle vehicle, bool isIncludedInLicense)
        {
            _vehicleFavouriteModel = vehicleFavouriteModel;
            Vehicle = vehicle;
            IncludedInLicense = isIncludedInLicense;
        }

        public uint RecId => _vehicleFavouriteModel.RecId;

        /// <summary>
        /// Vehicle is dereferenced directly, so it must be non-null for this to work.
        /// </summary>
        public string Description => Vehicle.ToString();

        public VehicleRegistrationInfo VehicleRegistrationInfo => _vehicleFavouriteModel.VehicleRegistrationInfo;

        public VehicleFavouriteModel VehicleFavouriteModel => _vehicleFavouriteModel;

        public string SelectionMethod
        {
            get
            {
                // A blank or null RegNr, or null registration info, gives the manual-selection
                // caption; otherwise, for example, "ABC123" becomes the reg-nr caption, a space,
                // then "ABC123".
                return !string.IsNullOrWhiteSpace(_vehicleFavouriteModel.VehicleRegistrationInfo?.RegNr)
                    ? GetRegNrPrefix(_vehicleFavouriteModel.VehicleRegistrationInfo.RegNr) + " " + _vehicleFavouriteModel.VehicleRegistrationInfo.RegNr
                    : Resource.MANUAL_SELECTION;
            }
        }

        public bool IsExtraModelInfoNameIncluded => _vehicleFavouriteModel.IsExtraModelInfoNameIncluded;

        private string GetRegNrPrefix(string regNr)
        {
            // Up to 14 characters counts as a registration number, so a 17-character VIN gets the
            // VIN caption instead.
            if (regNr.Length <= 14)
            {
                return Resource.SVG_UI_HEADER_REG_NR_CAP;
            }
            return Resource.SVG_UI_HEADER_VIN_CAP;
        }

        public bool IsMarkedToDelete
        {
            get => _isMarkedToDelete;
            set
            {
                // Skipping equal values means select-all raises a notification only for items
                // whose mark really flips.
                if (value != _isMarkedToDelete)
                {
                    _isMarkedToDelete = value;
                    notifyPropertyChanged(nameof(IsMarkedToDelete));
                }
            }
        }

        public bool IncludedInLicense { get; }
        public CRSGlobals.Models.Vehicle Vehicle { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void notifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
