/*
 * Mutable holder for a vehicle graphic record: a numeric id, a file number, a components string,
 * an update version, an update package and a release. Constructors of growing width fill different
 * subsets of these. Any field a constructor leaves out keeps its default, which is null for
 * strings and zero for the id. Nullable checks are off, so every string may be null.
 * VehicleGraphicComparer defines equality for collections and looks only at the file number and
 * the update version.
 */
#nullable disable

namespace com.fennozo.CRSGlobals.Models
{
    public sealed class VehicleGraphic
    {
        /// <summary>
        /// Written only by the two constructors that take an id.
        /// </summary>
        private uint _vehicleGraphicID;
        private string _vehicleGraphicVehicleFileNr;
        private string _vehicleGraphicComponents;
        private string _vehicleGraphicUpdVersion;
        private string _vehicleGraphicUpdPackage;
        private string _vehicleGraphicRelease;

        public string VehicleGraphicVehicleFileNr
        {
            get { return this._vehicleGraphicVehicleFileNr; }
            set { this._vehicleGraphicVehicleFileNr = value; }
        }

        public string VehicleGraphicComponents
        {
            get { return this._vehicleGraphicComponents; }
            set { this._vehicleGraphicComponents = value; }
        }

        public string VehicleGraphicUpdVersion
        {
            get { return this._vehicleGraphicUpdVersion; }
            set { this._vehicleGraphicUpdVersion = value; }
        }

        public string VehicleGraphicUpdPackage
        {
            get { return this._vehicleGraphicUpdPackage; }
            set { this._vehicleGraphicUpdPackage = value; }
        }

        public string VehicleGraphicRelease
        {
            get { return this._vehicleGraphicRelease; }
            set { this._vehicleGraphicRelease = value; }
        }

        /// <summary>
        /// Leaves every field at its default, so callers fill values through the setters.
        /// </summary>
        public VehicleGraphic()
        {
        }

        /// <summary>
        /// Sets only the two fields that VehicleGraphicComparer compares, so an instance built here
        /// matches any graphic with the same file number and update version.
        /// </summary>
        public VehicleGraphic(
            string vehicleGraphicVehicleFileNr,
            string vehicleGraphicUpdVersion)
        {
            this._vehicleGraphicVehicleFileNr = vehicleGraphicVehicleFileNr;
            this._vehicleGraphicUpdVersion = vehicleGraphicUpdVersion;
        }

        /// <summary>
        /// Adds the package and release, but leaves the id at zero and the components null.
        /// </summary>
        public VehicleGraphic(
            string vehicleGraphicVehicleFileNr,
            string vehicleGraphicUpdVersion,
            string vehiclegraphicUpdPackage,
            string vehicleGraphicRelease)
        {
            this._vehicleGraphicVehicleFileNr = vehicleGraphicVehicleFileNr;
            this._vehicleGraphicUpdVersion = vehicleGraphicUpdVersion;
            this._vehicleGraphicUpdPackage = vehiclegraphicUpdPackage;
            this._vehicleGraphicRelease = vehicleGraphicRelease;
        }

        /// <summary>
        /// Fills the id and components, but leaves the package and release null.
        /// </summary>
        public VehicleGraphic(
            uint vehicleGraphicID,
            string vehicleGraphicVehicleFileNr,
            string vehicleGraphicComponents,
            string vehicleGraphicUpdVersion)
        {
            this._vehicleGraphicID = vehicleGraphicID;
            this._vehicleGraphicVehicleFileNr = vehicleGraphicVehicleFileNr;
            this._vehicleGraphicComponents = vehicleGraphicComponents;
            this._vehicleGraphicUpdVersion = vehicleGraphicUpdVersion;
        }

        /// <summary>
        /// Only constructor that sets all six fields.
        /// </summary>
        public VehicleGraphic(
            uint vehicleGraphicID,
            string vehicleGraphicVehicleFileNr,
            string vehicleGraphicComponents,
            string vehicleGraphicUpdVersion,
            string vehiclegraphicUpdPackage,
            string vehicleGraphicRelease)
        {
            this._vehicleGraphicID = vehicleGraphicID;
            this._vehicleGraphicVehicleFileNr = vehicleGraphicVehicleFileNr;
            this._vehicleGraphicComponents = vehicleGraphicComponents;
            this._vehicleGraphicUpdVersion = vehicleGraphicUpdVersion;
            this._vehicleGraphicUpdPackage = vehiclegraphicUpdPackage;
            this._vehicleGraphicRelease = vehicleGraphicRelease;
        }
    }
}
