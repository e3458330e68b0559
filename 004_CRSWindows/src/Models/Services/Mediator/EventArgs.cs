/*
 * Event argument that wraps one value of type T, set once by the constructor and read-only to
 * everyone else.
 */
using System;

namespace com.fennozo.CRS.Windows.Models.Services.Mediator
{
  public class EventArgs<T> : EventArgs
  {

    #region Constructors

    public EventArgs(T value) => Value = value;

    #endregion

    #region Properties

    public T Value { get; private set; }

    #endregion

  }
}
