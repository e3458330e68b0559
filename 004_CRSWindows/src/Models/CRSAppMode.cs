using com.fennozo.CRSSubscription;

namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// An application mode the user can pick on the app-mode selection page.
    /// </summary>
    public class CRSAppMode
    {
        /// <summary>
        /// The mode this entry selects; Title and Description are its display text.
        /// </summary>
        public AppMode ApplicationMode { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }
}
