/*
 * Describes a database region as an enum value plus a localized name, and can supply the list of
 * selectable regions. The parameterless constructor fills that list with USA, EU, Pacific and UK
 * entries built by the two-argument constructor. The list getter builds the same list on demand
 * whenever it is null. Two static helpers turn a region value into either a localized name or a
 * short fixed code.
 */
using CRS.Fennozo.Resources.Windows;
using Enums = com.fennozo.CRSGlobals.Constants.Enums;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace com.fennozo.CRS.Windows.Models
{
    public class DatabaseRegion
    {
        private Enums.DBRegion _databaseRegion;
        private string _databaseRegionName;
        private List<DatabaseRegion> _databaseRegionList;

        public Enums.DBRegion Region
        {
            get { return _databaseRegion; }
            set { _databaseRegion = value; }
        }

        public string DatabaseRegionName
        {
            get { return _databaseRegionName; }
            set { _databaseRegionName = value; }
        }

        /// <summary>
        /// Returns the stored list, first building the four default entries if none is set;
        /// assigning null makes the next read rebuild it.
        /// </summary>
        public List<DatabaseRegion> DatabaseRegionList
        {
            get
            {
                if (_databaseRegionList is null)
                {
                    createDatabaseRegionList();
                }
                return _databaseRegionList;
            }
            set { _databaseRegionList = value;  }
        }

        /// <summary>
        /// Builds the region list at once, but the instance's own Region and name stay unset, so
        /// its ToString returns null.
        /// </summary>
        public DatabaseRegion()
        {
            createDatabaseRegionList();
        }

        /// <summary>
        /// Creates a list entry without building a list of its own, which keeps
        /// createDatabaseRegionList from recursing. An entry still builds a list lazily if its
        /// DatabaseRegionList is read.
        /// </summary>
        public DatabaseRegion(Enums.DBRegion dbRegion, string databaseRegionName)
        {
            _databaseRegion = dbRegion;
            _databaseRegionName = databaseRegionName;
        }

        /// <summary>
        /// Replaces any existing list with four new entries in the order USA, EU, Pacific, UK; RSA
        /// is not among them.
        /// </summary>
        private void createDatabaseRegionList()
        {
            _databaseRegionList = new List<DatabaseRegion>();

            _databaseRegionList.Add(new DatabaseRegion(Enums.DBRegion.DB_REGION_USA, Resource.DBREGION_USA));
            _databaseRegionList.Add(new DatabaseRegion(Enums.DBRegion.DB_REGION_EU, Resource.DBREGION_EU));
            _databaseRegionList.Add(new DatabaseRegion(Enums.DBRegion.DB_REGION_PACIFIC, Resource.DBREGION_PAC));
            _databaseRegionList.Add(new DatabaseRegion(Enums.DBRegion.DB_REGION_UK, Resource.DBREGION_UK));
        }

        /// <summary>
        /// Maps the four listed regions to their localized captions and returns an empty string for
        /// any other value, RSA included.
        /// </summary>
        public static string localisedDBRegion(Enums.DBRegion databaseRegion)
        {
            string _databaseRegionName = string.Empty;
            // Get DBRegion Name by enum value
            switch (databaseRegion)
            {
                case Enums.DBRegion.DB_REGION_USA:
                    _databaseRegionName = Resource.DBREGION_USA;
                    break;
                case Enums.DBRegion.DB_REGION_EU:
                    _databaseRegionName = Resource.DBREGION_EU;
                    break;
                case Enums.DBRegion.DB_REGION_PACIFIC:
                    _databaseRegionName = Resource.DBREGION_PAC;
                    break;
                case Enums.DBRegion.DB_REGION_UK:
                    _databaseRegionName = Resource.DBREGION_UK;
                    break;
            }
            return _databaseRegionName;
        }

        /// <summary>
        /// Returns a fixed short code that does not depend on language, for example "PAC" for
        /// DB_REGION_PACIFIC. Any other value gives an empty string.
        /// </summary>
        public static string abbreviatedDBRegion(Enums.DBRegion databaseRegion)
        {
            string _databaseRegionName = string.Empty;
            // Get DBRegion Name by enum value
            switch (databaseRegion)
            {
                case Enums.DBRegion.DB_REGION_USA:
                    _databaseRegionName = "USA";
                    break;
                case Enums.DBRegion.DB_REGION_EU:
                    _databaseRegionName = "EU";
                    break;
                case Enums.DBRegion.DB_REGION_PACIFIC:
                    _databaseRegionName = "PAC";
                    break;
                case Enums.DBRegion.DB_REGION_UK:
                    _databaseRegionName = "UK";
                    break;
            }
            return _databaseRegionName;
        }

        /// <summary>
        /// Returns the stored name, so an entry created with a name displays as that caption
        /// wherever it is turned into text.
        /// </summary>
        public override string ToString()
        {
            return _databaseRegionName;
        }
    }
}
