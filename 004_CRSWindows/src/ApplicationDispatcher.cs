/*
 * Exposes the WPF application's dispatcher through an interface, read once when an instance is
 * created.
 */
using System.Windows.Threading;

namespace com.fennozo.CRS.Windows;

public class ApplicationDispatcher : IApplicationDispatcher
{
    public Dispatcher Dispatcher { get; } = System.Windows.Application.Current.Dispatcher;
}

public interface IApplicationDispatcher
{
    Dispatcher Dispatcher { get; }
}
