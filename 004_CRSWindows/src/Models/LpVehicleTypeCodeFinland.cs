/*
 * Pairs a Finnish vehicle type code with a localized name for display. The parameterless
 * constructor acts as a list source: it fills FinlandVehicleTypeCodeList with eight code and name
 * pairs, each made with the two-argument constructor. Those pairs get an empty list of their own,
 * and the source instance keeps a null name and the enum's default code. ToString returns the
 * name, so a list control shows the localized text.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models
{
    public class LpVehicleTypeCodeFinland
    {
        private readonly string _lpTypeName;
        private readonly FinlandVehicleTypeCode _lpFinlandVehicleTypeCode;

        public string TypeName => _lpTypeName;

        public FinlandVehicleTypeCode FinlandVehicleTypeCode => _lpFinlandVehicleTypeCode;

        /// <summary>
        /// Returns the live list, so any caller that changes it changes this instance's entries.
        /// </summary>
        public List<LpVehicleTypeCodeFinland> FinlandVehicleTypeCodeList => _lpFinlandVehicleTypeCodeList;

        /// <summary>
        /// This initializer runs for both constructors, so every instance allocates a list,
        /// including the eight entries themselves.
        /// </summary>
        private readonly List<LpVehicleTypeCodeFinland> _lpFinlandVehicleTypeCodeList = new();

        public LpVehicleTypeCodeFinland()
        {
            // Order of the Add calls is the display order, with Unspecified first.
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.Unspecified,
                Resource.VEHICLE_TYPE_UNKNOWN));
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.Moped,
                Resource.VEHICLE_TYPE_MOPED));
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.Car,
                Resource.MENU_ITEM_CARS_VANS));
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.MotorCycle,
                Resource.MENU_ITEM_MOTORS));
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.TractorOrMobileMachinery,
                Resource.MENU_ITEM_AGRICULTURAL_VEHICLES));
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.AllTerrainVehicle,
                Resource.VEHICLE_TYPE_ALL_TERRAIN_VEHICLE));
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.Trailer,
                Resource.VEHICLE_TYPE_TRANSFER_PERMIT_NUMBER));
            _lpFinlandVehicleTypeCodeList.Add(new LpVehicleTypeCodeFinland(FinlandVehicleTypeCode.ExportRegistration,
                Resource.VEHICLE_TYPE_EXPORT_REGISTRATION));
        }

        /// <summary>
        /// Stores the code and name as given; the list stays empty for instances made this way.
        /// </summary>
        public LpVehicleTypeCodeFinland(FinlandVehicleTypeCode code, string name)
        {
            _lpFinlandVehicleTypeCode = code;
            _lpTypeName = name;
        }

        public override string ToString()
        {
            return _lpTypeName;
        }
    }
}
