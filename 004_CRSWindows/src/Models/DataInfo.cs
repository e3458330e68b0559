/*
 * Plain settable holder for the data, temp, logo and database paths, plus the database version and
 * status.
 */
using com.fennozo.CRSGlobals.Constants;

namespace com.fennozo.CRS.Windows.Models  
{  
    public class DataInfo
    {
        public string DataPath { get; set; }
        public string TempPath { get; set; }
        public string LogosPath { get; set; }
        public string DBPath { get; set; }
        public string DBVersion { get; set; }
        public CRSDBStatus DBStatus { get; set; }
       
    }
}
