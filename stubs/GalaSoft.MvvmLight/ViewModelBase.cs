// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Messaging;

namespace GalaSoft.MvvmLight
{
    /// <summary>
    /// Base class for view models: property notification plus a messenger.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject
    {
        private IMessenger _messengerInstance;

        /// <summary>
        /// The messenger this view model sends and registers with; <see cref="Messenger.Default"/> unless set.
        /// </summary>
        protected IMessenger MessengerInstance
        {
            get => _messengerInstance ?? Messenger.Default;
            set => _messengerInstance = value;
        }

        /// <summary>
        /// Assigns a new value to the field and raises PropertyChanged for the calling property, unless the value is unchanged.
        /// When <paramref name="broadcast"/> is true, also sends a <see cref="PropertyChangedMessage{T}"/> through the messenger.
        /// </summary>
        /// <returns>True if the value changed.</returns>
        protected bool Set<T>(ref T field, T newValue, bool broadcast, [CallerMemberName] string propertyName = null)
        {
            T oldValue = field;
            if (!Set(propertyName, ref field, newValue))
            {
                return false;
            }

            if (broadcast)
            {
                // Sender stays null in this stub, while MvvmLight's broadcast passes the view
                // model as sender.
                MessengerInstance.Send(new PropertyChangedMessage<T>(oldValue, newValue, propertyName));
            }

            return true;
        }
    }
}
