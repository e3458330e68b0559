/*
 * Pairs a data update mode with a display name, which ToString returns so the entry shows as that
 * name.
 */
using com.fennozo.CRSGlobals.Constants;

namespace com.fennozo.CRS.Windows.Models
{
    public class DataUpdateModel
    {
        public DataUpdateMode DataUpdateMode { get; set; }

        public string DataUpdateName { get; set; }

        public override string ToString()
        {
            return DataUpdateName;
        }
    }
}
