// Stand-in for the System.Windows event extensions of the ReactiveUI.Events.WPF package, written for this project.
namespace System.Windows
{
    /// <summary>
    /// The <c>Events()</c> of WPF's applications and elements.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// The events of an application as observables.
        /// </summary>
        public static RxApplicationEvents Events(this Application item) => new RxApplicationEvents(item);

        /// <summary>
        /// The events of an element as observables.
        /// </summary>
        public static RxFrameworkElementEvents Events(this FrameworkElement item) => new RxFrameworkElementEvents(item);
    }
}
