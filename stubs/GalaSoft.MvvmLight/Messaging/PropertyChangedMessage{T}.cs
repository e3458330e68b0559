// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// A message telling that a property changed, with its old and new value.
    /// </summary>
    public class PropertyChangedMessage<T> : MessageBase
    {
        public PropertyChangedMessage(T oldValue, T newValue, string propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
            PropertyName = propertyName;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }

        public string PropertyName { get; protected set; }
    }
}
