/*
 * Holds the single shared vehicle selection that the application builds up step by step: region
 * and vehicle type first, then make, model, model info, extra model info, body style, body style
 * info, rooftop type and model year, plus registration info and a record id. Callers reach it
 * through Instance and fill the levels in order. After changing a level, they call
 * ReInitCRSVehicle with that level so every level below it is cleared, or they call
 * ResetCRSVehicle to drop the whole selection. ToString walks the same levels in the same order to
 * build a header line, stopping at the first missing make, model or body style.
 */
using Enums = com.fennozo.CRSGlobals.Constants.Enums;
using System;
using System.Text;

namespace com.fennozo.CRS.Windows.Models
{
    public class CRSVehicle
    {
        /// <summary>
        /// Backing store for the shared instance; it stays null until Instance is first read.
        /// </summary>
        private static CRSVehicle _instance = null;
        /// <summary>
        /// Region and type default to EU and car. Neither reset method touches them, so they carry
        /// over from one selection to the next until they are set again.
        /// </summary>
        Enums.DBRegion _vehicleRegion = Enums.DBRegion.DB_REGION_EU;
        Enums.VehicleType _vehicleType = Enums.VehicleType.VEHICLE_TYPE_CAR;
        string _vehicleLanguageCode = "";
        private com.fennozo.CRSGlobals.Models.Make _vehicleMake = null;
        private com.fennozo.CRSGlobals.Models.Model _vehicleModel = null;
        private com.fennozo.CRSGlobals.Models.ModelInfo _vehicleModelInfo = null;
        private com.fennozo.CRSGlobals.Models.ExtraModelInfo _vehicleExtraModelInfo = null;
        private com.fennozo.CRSGlobals.Models.BodyStyle _vehicleBodyStyle = null;
        private com.fennozo.CRSGlobals.Models.ModelYear _vehicleModelYear = null;
        /// <summary>
        /// Starts as true and is set back to true by ResetCRSVehicle; ReInitCRSVehicle leaves it
        /// unchanged.
        /// </summary>
        bool _up_to_date = true;
        private bool _isSearchRequest = false;
        /// <summary>
        /// Set back to true by ResetCRSVehicle and by every level that ReInitCRSVehicle handles, so
        /// any narrowed or cleared selection starts out authorized.
        /// </summary>
        public bool IsAuthorizedForRescueSheet { get; set; } = true;
        public bool UpToDate
        {
            get { return _up_to_date; }
            set { _up_to_date = value; }
        }

        /// <summary>
        /// Cleared by neither reset method, so it keeps its last value across selections.
        /// </summary>
        public string VehicleFileName { get; set; } = string.Empty;

        /// <summary>
        /// Set back to false only by ResetCRSVehicle; ReInitCRSVehicle leaves it as it is.
        /// </summary>
        public bool IsSearchRequest
        {
            get { return _isSearchRequest; }
            set { _isSearchRequest = value; }
        }
        /// <summary>
        /// Registration info is cleared only by ResetCRSVehicle, never by ReInitCRSVehicle at any
        /// level.
        /// </summary>
        private com.fennozo.CRSGlobals.Models.VehicleRegistrationInfo _vehicleRegistrationInfo = null;

        /// <summary>
        /// Creates the instance on first read and returns that same object afterwards, so all
        /// callers share one selection state.
        /// </summary>
        public static CRSVehicle Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CRSVehicle();
                }
                return _instance;
            }
        }

        public Enums.DBRegion VehicleRegion
        {
            get { return _vehicleRegion; }
            set { _vehicleRegion = value; }
        }

        public Enums.VehicleType VehicleType
        {
            get { return _vehicleType; }
            set { _vehicleType = value; }
        }

        /// <summary>
        /// Marked obsolete, so any read or write gives a compiler warning. ResetCRSVehicle still
        /// clears it to an empty string, while ReInitCRSVehicle does not touch it.
        /// </summary>
        [Obsolete("Please use the preferences instead, like CRSPreferences.CultureInfo")] 
        public string VehicleLanguageCode
        {
            get { return _vehicleLanguageCode; }
            set { _vehicleLanguageCode = value; }
        }

        public com.fennozo.CRSGlobals.Models.Make VehicleMake
        {
            get { return _vehicleMake; }
            set { _vehicleMake = value; }
        }

        public com.fennozo.CRSGlobals.Models.Model VehicleModel
        {
            get { return _vehicleModel; }
            set { _vehicleModel = value; }
        }

        public com.fennozo.CRSGlobals.Models.ModelInfo VehicleModelInfo
        {
            get { return _vehicleModelInfo; }
            set { _vehicleModelInfo = value; }
        }

        public com.fennozo.CRSGlobals.Models.ExtraModelInfo VehicleExtraModelInfo
        {
            get { return _vehicleExtraModelInfo; }
            set { _vehicleExtraModelInfo = value; }
        }


        public com.fennozo.CRSGlobals.Models.BodyStyle VehicleBodyStyle
        {
            get { return _vehicleBodyStyle; }
            set { _vehicleBodyStyle = value; }
        }
        public com.fennozo.CRSGlobals.Models.BodyStyleInfo VehicleBodyStyleInfo { get; set; }
        public com.fennozo.CRSGlobals.Models.RooftopType VehicleRooftopType { get; set; }

        public com.fennozo.CRSGlobals.Models.ModelYear VehicleModelYear
        {
            get { return _vehicleModelYear; }
            set { _vehicleModelYear = value; }
        }

        /// <summary>
        /// Cleared together with the model year at every ReInitCRSVehicle level and by
        /// ResetCRSVehicle.
        /// </summary>
        public uint? ModelRecId { get; set; }

        public com.fennozo.CRSGlobals.Models.VehicleRegistrationInfo VehicleRegInfo
        {
            get { return _vehicleRegistrationInfo; }
            set { _vehicleRegistrationInfo = value; }
        }

        /// <summary>
        /// Drops the make-to-year chain and the record id, and also clears the language code and
        /// registration info and restores both flags and the authorization to their start values.
        /// Region, vehicle type and VehicleFileName are kept. This goes further than the default
        /// level of ReInitCRSVehicle, which leaves UpToDate, IsSearchRequest, the language code and
        /// the registration info alone.
        /// </summary>
        public void ResetCRSVehicle()
        {
            _vehicleMake = null;
            _vehicleModel = null;
            _vehicleModelInfo = null;
            _vehicleExtraModelInfo = null;
            _vehicleBodyStyle = null;
            VehicleBodyStyleInfo = null;
            VehicleRooftopType = null;
            _vehicleModelYear = null;
            ModelRecId = null;
            _vehicleLanguageCode = "";
            _vehicleRegistrationInfo = null;
            _up_to_date = true;
            _isSearchRequest = false;
            IsAuthorizedForRescueSheet = true;
        }

        /// <summary>
        /// Builds the header by stepping i through levels 1 to 8, each level appending " - " and
        /// its name. When a case sets i to lastLevel, the following i++ makes i 9 and the loop
        /// ends, so the model year at level 8 is skipped as well. Example: make "MakeA", model
        /// "ModelB", no model info, body style "Sedan" and years 2015 to 2020 give "MakeA - ModelB
        /// - &lt;empty model info caption&gt; - Sedan - 2015-2020".
        /// </summary>
        public override string ToString()
        {
            var sbHeaderText = new StringBuilder();
            var choosenVehicleType = "";
            var choosenDBRegion = "";
            int i = 1; // initial level = vehicle make or vehicle type
            // Highest level handled; it is also the value written to i to stop the walk early.
            int lastLevel = 8;
            int iDebug = 0;
            do
            {
                switch (i)
                {
                    case 1:
                        // Without a make name the header falls back to the localized vehicle type
                        // and region, in the form "<type caption> - <region label>: <region
                        // caption>", and nothing further is appended.
                        if (_vehicleMake is not null && !string.IsNullOrWhiteSpace(_vehicleMake!.MakeName))
                        {
                            sbHeaderText.Append(_vehicleMake!.MakeName);
                        }
                        else
                        {
                            // A type outside these three cases leaves choosenVehicleType empty, so
                            // the header then starts with " - ".
                            switch (_vehicleType)
                            {
                                case Enums.VehicleType.VEHICLE_TYPE_CAR:
                                    choosenVehicleType = global::CRS.Fennozo.Resources.Windows.Resource.MENU_ITEM_CARS_VANS;
                                    break;
                                case Enums.VehicleType.VEHICLE_TYPE_TRUCK:
                                    choosenVehicleType = global::CRS.Fennozo.Resources.Windows.Resource.MENU_ITEM_TRUCKS;
                                    break;
                                case Enums.VehicleType.VEHICLE_TYPE_BUS:
                                    choosenVehicleType = global::CRS.Fennozo.Resources.Windows.Resource.MENU_ITEM_BUSES;
                                    break;
                            }

                            // Get DBRegion Name by enum value
                            switch (_vehicleRegion)
                            {
                                // All five regions, RSA included, map to a localized caption here;
                                // any other value leaves the region part empty.
                                case Enums.DBRegion.DB_REGION_EU:
                                    choosenDBRegion = global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_EU;
                                    break;
                                case Enums.DBRegion.DB_REGION_PACIFIC:
                                    choosenDBRegion = global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_PAC;
                                    break;
                                case Enums.DBRegion.DB_REGION_RSA:
                                    choosenDBRegion = global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_RSA;
                                    break;
                                case Enums.DBRegion.DB_REGION_UK:
                                    choosenDBRegion = global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_UK;
                                    break;
                                case Enums.DBRegion.DB_REGION_USA:
                                    choosenDBRegion = global::CRS.Fennozo.Resources.Windows.Resource.DBREGION_USA;
                                    break;
                            }
                            try
                            {
                                sbHeaderText.AppendFormat("{0} - {1}: {2}", choosenVehicleType, global::CRS.Fennozo.Resources.Windows.Resource.DBREGION, choosenDBRegion);
                            }
                            catch (Exception e)
                            {
                                LogException(e);
                            }
                            i = lastLevel;
                        }
                        break;
                    case 2:
                        // A missing or blank model name stops the header right after the make.
                        if (_vehicleModel is not null && !string.IsNullOrWhiteSpace(_vehicleModel.ModelName))
                        {
                            try { sbHeaderText.AppendFormat(" - {0}", _vehicleModel.ModelName); }
                            catch (Exception ex) { LogException(ex); }
                        }
                        else
                        {
                            i = lastLevel;
                        }
                        break;
                    case 3:

                        // Unlike the other levels, model info always adds a segment once reached,
                        // falling back to a localized placeholder caption when no name is set.
                        if (_vehicleModelInfo is not null && !string.IsNullOrWhiteSpace(_vehicleModelInfo.ModelInfoName))
                        {
                            try { sbHeaderText.AppendFormat(" - {0}", _vehicleModelInfo.ModelInfoName); }
                            catch (Exception ex) { LogException(ex); }
                        }
                        else
                        {
                            try { sbHeaderText.AppendFormat(" - {0}", global::CRS.Fennozo.Resources.Windows.Resource.EMPTY_MODEL_INFO_CAPTION); }
                            catch (Exception ex) { LogException(ex); }
                        }
                        break;
                    case 4:

                        // Extra model info is optional: nothing is appended when it is absent, and
                        // the walk still continues to body style.
                        if (_vehicleExtraModelInfo is not null && !string.IsNullOrWhiteSpace(_vehicleExtraModelInfo.ExtraModelInfoName))
                        {
                            try { sbHeaderText.AppendFormat(" - {0}", _vehicleExtraModelInfo.ExtraModelInfoName); }
                            catch (Exception ex) { LogException(ex); }
                        }
                        break;

                    case 5:

                        // A missing body style ends the header, so body style info, rooftop and
                        // model year appear only when a body style is set.
                        if (_vehicleBodyStyle is not null && !string.IsNullOrWhiteSpace(_vehicleBodyStyle.BodyStyleName))
                        {
                            try { sbHeaderText.AppendFormat(" - {0}", _vehicleBodyStyle.BodyStyleName); }
                            catch (Exception ex) { LogException(ex); }
                        }
                        else
                        {
                            i = lastLevel;

                        }

                        break;

                    case 6:

                        if (VehicleBodyStyleInfo is not null && !string.IsNullOrWhiteSpace(VehicleBodyStyleInfo.BodyStyleInfoName))
                        {
                            try { sbHeaderText.AppendFormat(" - {0}", VehicleBodyStyleInfo.BodyStyleInfoName); }
                            catch (Exception ex) { LogException(ex); }
                        }
                        break;
                    case 7:

                        // The null-conditional check covers both a missing rooftop type and an
                        // empty or blank name.
                        if (!string.IsNullOrWhiteSpace(VehicleRooftopType?.RooftopName))
                        {
                            sbHeaderText.AppendFormat(" - " + VehicleRooftopType.RooftopName);
                        }
                        break;
                    case 8:
                        // Prints start and end in the general format; for example, start 2015 and
                        // end 2020 give " - 2015-2020".
                        if (_vehicleModelYear is not null)
                        {
                            try { sbHeaderText.AppendFormat(" - {0}", string.Format("{0:G}-{1:G}", _vehicleModelYear.ModelYearStart, _vehicleModelYear.ModelYearEnd)); }
                            catch (Exception ex) { LogException(ex); }
                        }
                        break;
                }
                i++;
            } while (i <= lastLevel && iDebug == 0); 

            return sbHeaderText.ToString();
        }

        /// <summary>
        /// Clears every selection level below the given one, keeping that level and all levels
        /// above it. For example, SELECTIONLEVEL_MODEL keeps make and model and clears model info
        /// through model year. Every handled level also clears ModelRecId and sets
        /// IsAuthorizedForRescueSheet back to true. Region, type, language code, registration info
        /// and the two flags are never changed here, and a level not listed in the switch changes
        /// nothing.
        /// </summary>
        public void ReInitCRSVehicle(Enums.SelectionLevel selectionLevel)
        {
            switch (selectionLevel)
            {
                // The default level clears the make as well, which empties the whole make-to-year
                // chain.
                case Enums.SelectionLevel.SELECTIONLEVEL_DEFAULT: // -1 
                    VehicleMake = null;
                    VehicleModel = null;
                    VehicleModelInfo = null;
                    VehicleExtraModelInfo = null;
                    VehicleBodyStyle = null;
                    VehicleBodyStyleInfo = null;
                    VehicleRooftopType = null;
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;
                case Enums.SelectionLevel.SELECTIONLEVEL_MAKE: // 0
                    VehicleModel = null;
                    VehicleModelInfo = null;
                    VehicleExtraModelInfo = null;
                    VehicleBodyStyle = null;
                    VehicleBodyStyleInfo = null;
                    VehicleRooftopType = null;
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;
                case Enums.SelectionLevel.SELECTIONLEVEL_MODEL: // 1
                    VehicleModelInfo = null;
                    VehicleExtraModelInfo = null;
                    VehicleBodyStyle = null;
                    VehicleBodyStyleInfo = null;
                    VehicleRooftopType = null;
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;
                case Enums.SelectionLevel.SELECTIONLEVEL_MODEL_INFO: // 2
                    VehicleExtraModelInfo = null;
                    VehicleBodyStyle = null;
                    VehicleBodyStyleInfo = null;
                    VehicleRooftopType = null;
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;

                case Enums.SelectionLevel.SELECTIONLEVEL_EXTRA_MODEL_INFO: // 3
                    VehicleBodyStyle = null;
                    VehicleBodyStyleInfo = null;
                    VehicleRooftopType = null;
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;
                case Enums.SelectionLevel.SELECTIONLEVEL_BODY_STYLE:
                    VehicleBodyStyleInfo = null;
                    VehicleRooftopType = null;
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;
                case Enums.SelectionLevel.SELECTIONLEVEL_BODY_STYLE_INFO:
                    VehicleRooftopType = null;
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;
                // The deepest level handled: the rooftop type is kept, and only the model year and
                // record id are cleared.
                case Enums.SelectionLevel.SELECTIONLEVEL_ROOFTOP_TYPE:
                    VehicleModelYear = null;
                    ModelRecId = null;
                    IsAuthorizedForRescueSheet = true;
                    break;
            }
        }

        /// <summary>
        /// Receives the exceptions caught around the append calls in ToString, so a failure while
        /// formatting one segment does not escape ToString.
        /// </summary>
        private void LogException(Exception ex)
        {
            if (ex is not null)
            {
                if (ex.InnerException is not null) { var ex2 = ex.InnerException; }
            }
        }
    }
}
