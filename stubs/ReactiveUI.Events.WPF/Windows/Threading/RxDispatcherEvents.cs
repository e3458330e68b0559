// Stand-in for RxDispatcherEvents of the ReactiveUI.Events.WPF package, written for this project.
using System.Reactive.Linq;

namespace System.Windows.Threading
{
    /// <summary>
    /// The events of a <see cref="Dispatcher"/> as observables.
    /// </summary>
    public class RxDispatcherEvents
    {
        private readonly Dispatcher _data;

        internal RxDispatcherEvents(Dispatcher data)
        {
            _data = data;
        }

        /// <summary>
        /// <see cref="Dispatcher.UnhandledException"/>.
        /// </summary>
        public IObservable<DispatcherUnhandledExceptionEventArgs> UnhandledException =>
            Observable.FromEvent<DispatcherUnhandledExceptionEventHandler, DispatcherUnhandledExceptionEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => _data.UnhandledException += handler,
                handler => _data.UnhandledException -= handler);
    }
}
