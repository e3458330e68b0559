// Stand-in for RxFrameworkElementEvents of the ReactiveUI.Events.WPF package, written for this project.
using System.Reactive.Linq;
using System.Windows.Input;

namespace System.Windows
{
    /// <summary>
    /// The events of a <see cref="FrameworkElement"/> as observables.
    /// </summary>
    public class RxFrameworkElementEvents
    {
        private readonly FrameworkElement _data;

        internal RxFrameworkElementEvents(FrameworkElement data)
        {
            _data = data;
        }

        /// <summary>
        /// <see cref="FrameworkElement.Loaded"/>.
        /// </summary>
        public IObservable<RoutedEventArgs> Loaded =>
            Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => _data.Loaded += handler,
                handler => _data.Loaded -= handler);

        /// <summary>
        /// <see cref="FrameworkElement.Unloaded"/>.
        /// </summary>
        public IObservable<RoutedEventArgs> Unloaded =>
            Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => _data.Unloaded += handler,
                handler => _data.Unloaded -= handler);

        /// <summary>
        /// <see cref="FrameworkElement.SizeChanged"/>.
        /// </summary>
        public IObservable<SizeChangedEventArgs> SizeChanged =>
            Observable.FromEvent<SizeChangedEventHandler, SizeChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => _data.SizeChanged += handler,
                handler => _data.SizeChanged -= handler);

        /// <summary>
        /// <see cref="UIElement.MouseEnter"/>.
        /// </summary>
        public IObservable<MouseEventArgs> MouseEnter =>
            Observable.FromEvent<MouseEventHandler, MouseEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => _data.MouseEnter += handler,
                handler => _data.MouseEnter -= handler);

        /// <summary>
        /// <see cref="UIElement.MouseLeave"/>.
        /// </summary>
        public IObservable<MouseEventArgs> MouseLeave =>
            Observable.FromEvent<MouseEventHandler, MouseEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                handler => _data.MouseLeave += handler,
                handler => _data.MouseLeave -= handler);
    }
}
