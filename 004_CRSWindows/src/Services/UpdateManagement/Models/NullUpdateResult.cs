/*
 * Shared empty update-list result. HasUpdates is never assigned, so it stays false; NrOfUpdates
 * counts the empty list and gives 0, and DatabaseVersion reads "Unknown".
 * DetailInfoUpdateListContentHandler starts from this instance, which is created on first access.
 */
using System.Collections.Generic;
using System.Linq;
using com.fennozo.CRS.Windows.Models.Updates;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Models
{
    public class NullUpdateResult : IUpdateListResult
    {
        private static NullUpdateResult _instance;

        private NullUpdateResult()
        {
        }

        public static NullUpdateResult Instance
        {
            get
            {
                if (_instance is null)
                {
                    _instance = new NullUpdateResult();
                }

                return _instance;
            }
        }

        public bool HasUpdates { get; }

        public int NrOfUpdates => UpdateList.Count();

        public string DatabaseVersion { get; } = "Unknown";

        public IEnumerable<UpdateModelInfo> UpdateList { get; } = new List<UpdateModelInfo>();
    }
}
