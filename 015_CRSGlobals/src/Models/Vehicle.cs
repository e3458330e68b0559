using com.fennozo.CRSGlobals.Constants.Enums;
using System.Text;

namespace com.fennozo.CRSGlobals.Models
{
    /// <summary>
    /// Represents a CRS vehicle with make, model, and regional specifications.
    /// </summary>
    public class Vehicle
    {
        /// <summary>
        /// A new vehicle starts as an EU car; ResetCRSVehicle leaves region and type as they are.
        /// </summary>
        private DBRegion _vehicleRegion = DBRegion.DB_REGION_EU;
        private VehicleType _vehicleType = VehicleType.VEHICLE_TYPE_CAR;
        private Make _vehicleMake;
        private Model _vehicleModel;
        private ModelInfo _vehicleModelInfo;
        private ExtraModelInfo _vehicleExtraModelInfo;
        private BodyStyle _vehicleBodyStyle;
        private BodyStyleInfo _vehicleBodyStyleInfo;
        private ModelYear _vehicleModelYear;

        /// <summary>
        /// Gets or sets the region of the vehicle.
        /// </summary>
        public DBRegion VehicleRegion
        {
            get { return this._vehicleRegion; }
            set { this._vehicleRegion = value; }
        }

        /// <summary>
        /// Gets or sets the type of vehicle.
        /// </summary>
        public VehicleType VehicleType
        {
            get { return this._vehicleType; }
            set { this._vehicleType = value; }
        }

        /// <summary>
        /// Gets or sets the vehicle make.
        /// </summary>
        public Make VehicleMake
        {
            get { return this._vehicleMake; }
            set { this._vehicleMake = value; }
        }

        /// <summary>
        /// Gets or sets the vehicle model.
        /// </summary>
        public Model VehicleModel
        {
            get { return this._vehicleModel; }
            set { this._vehicleModel = value; }
        }

        /// <summary>
        /// Gets or sets the vehicle model info.
        /// </summary>
        public ModelInfo VehicleModelInfo
        {
            get { return this._vehicleModelInfo; }
            set { this._vehicleModelInfo = value; }
        }

        /// <summary>
        /// Gets or sets the vehicle extra model info.
        /// </summary>
        public ExtraModelInfo VehicleExtraModelInfo
        {
            get { return this._vehicleExtraModelInfo; }
            set { this._vehicleExtraModelInfo = value; }
        }

        /// <summary>
        /// Gets or sets the body style of the vehicle.
        /// </summary>
        public BodyStyle VehicleBodyStyle
        {
            get { return this._vehicleBodyStyle; }
            set { this._vehicleBodyStyle = value; }
        }

        /// <summary>
        /// Gets or sets the body style info of the vehicle.
        /// </summary>
        public BodyStyleInfo VehicleBodyStyleInfo
        {
            get { return this._vehicleBodyStyleInfo; }
            set { this._vehicleBodyStyleInfo = value; }
        }

        /// <summary>
        /// Unlike its neighbours this has no backing field, but it is cleared by the reset and
        /// printed by ToString like the others.
        /// </summary>
        public RooftopType? VehicleRooftopType { get; set; }

        /// <summary>
        /// Gets or sets the model year of the vehicle.
        /// </summary>
        public ModelYear VehicleModelYear
        {
            get { return this._vehicleModelYear; }
            set { this._vehicleModelYear = value; }
        }

        /// <summary>
        /// Gets or sets the model record ID.
        /// </summary>
        public uint? ModelRecId { get; set; }
           
        /// <summary>
        /// Determines if a vehicle type is allowed by the Lite Only license.
        /// </summary>
        /// <param name="vehicleType">Vehicle type to validate</param>
        /// <returns>True if the vehicle type is allowed.</returns>
        [Obsolete("Please use IsAuthorizedForRescueSheet instead.")]
        public static bool IsVehicleTypeAvailableInLiteLicense(VehicleType vehicleType)
        {
            // Only the car type returns true; every other type is rejected.
            return (vehicleType == VehicleType.VEHICLE_TYPE_CAR);
        }

        /// <summary>
        /// Gets a value indicating whether the user is authorized to view the rescue sheet.
        /// </summary>
        public bool IsAuthorizedForRescueSheet { get; set; } = true;

        /// <summary>
        /// Resets all CRS vehicle properties to null values.
        /// This clears all vehicle specification data and prepares the object for reuse.
        /// </summary>
        public void ResetCRSVehicle()
        {
            // Region, type and IsAuthorizedForRescueSheet survive the reset; a new specification
            // field must be cleared here too to keep reuse clean of old data.
            this._vehicleMake = null;
            this._vehicleModel = null;
            this._vehicleModelInfo = null;
            this._vehicleExtraModelInfo = null;
            this._vehicleBodyStyle = null;
            this._vehicleBodyStyleInfo = null;
            this.VehicleRooftopType = null;
            this._vehicleModelYear = null;
            this.ModelRecId = null;
        }

        /// <summary>
        /// Converts the vehicle specification to a readable string representation.
        /// Combines make, model, model info, extra model info, body style, body style info, rooftop type and model year
        /// with appropriate separators.
        /// </summary>
        /// <returns>
        /// A formatted string containing all available vehicle specification details.
        /// Returns empty string if no specifications are set.
        /// </returns>
        public override string ToString()
        {
            // Parts follow a fixed order: make, model, model info, extra model info, body style,
            // body style info, rooftop, model year. Every part after the make is prefixed " - ",
            // so a missing make leaves the result starting with " - ". Make "A", model "B" and
            // years 2015 to 2020 give "A - B - 2015-2020".
            StringBuilder vehicleAsString = new StringBuilder();

            if (this._vehicleMake != null)
            {
                if (!string.IsNullOrWhiteSpace(this._vehicleMake.MakeName))
                {
                    vehicleAsString.Append(this._vehicleMake.MakeName);
                }
            }

            // Null and whitespace-only names are skipped, so they add no empty separators.
            if (this._vehicleModel != null && !string.IsNullOrWhiteSpace(this._vehicleModel.ModelName))
            {
                try
                {
                    vehicleAsString.AppendFormat(" - {0}", _vehicleModel.ModelName);
                }
                catch { }
            }

            if (this._vehicleModelInfo != null && !string.IsNullOrWhiteSpace(this._vehicleModelInfo.ModelInfoName))
            {
                try
                {
                    vehicleAsString.AppendFormat(" - {0}", _vehicleModelInfo.ModelInfoName);
                }
                catch { }
            }

            if (this._vehicleExtraModelInfo != null && !string.IsNullOrWhiteSpace(this._vehicleExtraModelInfo.ExtraModelInfoName))
            {
                try
                {
                    vehicleAsString.AppendFormat(" - {0}", _vehicleExtraModelInfo.ExtraModelInfoName);
                }
                catch { }
            }

            if (this._vehicleBodyStyle != null && !string.IsNullOrWhiteSpace(this._vehicleBodyStyle.BodyStyleName))
            {
                try
                {
                    vehicleAsString.AppendFormat(" - {0}", _vehicleBodyStyle.BodyStyleName);
                }
                catch { }
            }

            if (this.VehicleBodyStyleInfo != null && !string.IsNullOrWhiteSpace(this.VehicleBodyStyleInfo.BodyStyleInfoName))
            {
                try
                {
                    vehicleAsString.AppendFormat(" - {0}", VehicleBodyStyleInfo.BodyStyleInfoName);
                }
                catch { }
            }

            if (!string.IsNullOrWhiteSpace(this.VehicleRooftopType?.RooftopName))
            {
                vehicleAsString.AppendFormat(" - " + (this.VehicleRooftopType.RooftopName));
            }

            // Only the year range is printed; months and the UK identifier are left out, whatever
            // ModelYear.ToString would show.
            if (this._vehicleModelYear != null)
            {
                try
                {
                    // Years 2015 and 2020 append " - 2015-2020"; a start year of 0 still prints as
                    // "0-" followed by the end year.
                    vehicleAsString.AppendFormat(" - {0}", String.Format("{0:G}-{1:G}", _vehicleModelYear.ModelYearStart, _vehicleModelYear.ModelYearEnd));
                }
                catch { }
            }
            return vehicleAsString.ToString();
        }
    }
}
