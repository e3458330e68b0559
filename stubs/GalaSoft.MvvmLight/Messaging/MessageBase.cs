// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// Base class of the messages sent through a messenger.
    /// </summary>
    public class MessageBase
    {
        public MessageBase()
        {
        }

        public MessageBase(object sender)
        {
            Sender = sender;
        }

        /// <summary>
        /// The object that sent the message, if given.
        /// </summary>
        public object Sender { get; protected set; }
    }
}
