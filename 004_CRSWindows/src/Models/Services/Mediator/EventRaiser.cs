/*
 * Extension methods that call an event handler only when it has subscribers, so callers need no
 * null check of their own. The overloads cover a plain EventHandler, which gets EventArgs.Empty; a
 * raw value, which is wrapped in a new EventArgs<T>; and an argument object the caller has already
 * built.
 */
using System;

namespace com.fennozo.CRS.Windows.Models.Services.Mediator
{
  public static class EventRaiser
  {

    #region Methods

    public static void Raise(this EventHandler handler, object sender)
    {

      // Because the delegate arrives as a parameter, the null check and the call use the same
      // instance even if subscribers change in between.
      if (handler != null)
      {
        handler(sender, EventArgs.Empty);
      }
    }

    public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
    {
      if (handler != null)
      {
        // Each call wraps the value in a new EventArgs<T>.
        handler(sender, new EventArgs<T>(value));
      }
    }

    public static void Raise<T>(this EventHandler<T> handler, object sender, T value) where T : EventArgs
    {
      if (handler != null)
      {
        handler(sender, value);
      }
    }

    public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, EventArgs<T> value)
    {
      if (handler != null)
      {
        handler(sender, value);
      }
    }

    #endregion

  }
}
