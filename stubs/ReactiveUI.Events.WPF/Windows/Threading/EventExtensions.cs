// Stand-in for the System.Windows.Threading event extensions of the ReactiveUI.Events.WPF package, written for this project.
namespace System.Windows.Threading
{
    /// <summary>
    /// The <c>Events()</c> of WPF's dispatchers.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// The events of a dispatcher as observables.
        /// </summary>
        public static RxDispatcherEvents Events(this Dispatcher item) => new RxDispatcherEvents(item);
    }
}
