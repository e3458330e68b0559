using System.Windows.Threading;

namespace com.fennozo.CRS.Windows
{
    /// <summary>
    /// This interface implementation uses the UI dispatcher. This interface is used to call any UI code
    /// from a background thread. If our code not running on a UI thread then we can use this interface to schedule an action that can be exectued on a UI thread.
    /// </summary>
    public interface IApplicationDispatcher
    {
        /// <summary>
        /// Gets the dispatcher to use to execute operations on the UI thread
        /// </summary>
        Dispatcher Dispatcher { get; }
    }


}
