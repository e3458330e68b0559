// Stand-in for RxApplicationEvents of the ReactiveUI.Events.WPF package, written for this project.
using System.Reactive.Linq;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// The events of an <see cref="Application"/> as observables.
    /// </summary>
    public class RxApplicationEvents
    {
        private readonly Application _data;

        internal RxApplicationEvents(Application data)
        {
            _data = data;
        }

        /// <summary>
        /// <see cref="Application.DispatcherUnhandledException"/>.
        /// </summary>
        public IObservable<DispatcherUnhandledExceptionEventArgs> DispatcherUnhandledException =>
            Observable.FromEvent<DispatcherUnhandledExceptionEventHandler, DispatcherUnhandledExceptionEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => _data.DispatcherUnhandledException += handler,
                handler => _data.DispatcherUnhandledException -= handler);
    }
}
