/*
 * Update list built by the handler chain, together with the database version it belongs to.
 * HasUpdates and NrOfUpdates treat a null UpdateList as empty and give false and 0; NrOfUpdates
 * enumerates the list again on each read.
 */
using System.Collections.Generic;
using System.Linq;
using com.fennozo.CRS.Windows.Models.Updates;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Models
{
    public class UpdateListResult : IUpdateListResult
    {
        public UpdateListResult()
        {
        }

        public IEnumerable<UpdateModelInfo> UpdateList { get; set; }

        public string DatabaseVersion { get; set; }

        public bool HasUpdates
        {
            get { return UpdateList is not null && UpdateList.Any(); }
        }

        public int NrOfUpdates
        {
            get { return UpdateList is null ? 0 : UpdateList.Count(); }
        }
    }
}
