// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// Delivers messages to the recipients registered for their type (and token).
    /// </summary>
    public interface IMessenger
    {
        /// <summary>
        /// Registers the recipient's action for messages of type <typeparamref name="TMessage"/> sent without a token.
        /// </summary>
        void Register<TMessage>(object recipient, Action<TMessage> action);

        /// <summary>
        /// Registers the recipient's action for messages of type <typeparamref name="TMessage"/> sent with an equal token.
        /// </summary>
        void Register<TMessage>(object recipient, object token, Action<TMessage> action);

        /// <summary>
        /// Sends the message to every action registered for <typeparamref name="TMessage"/> without a token.
        /// </summary>
        void Send<TMessage>(TMessage message);

        /// <summary>
        /// Sends the message to every action registered for <typeparamref name="TMessage"/> with an equal token.
        /// </summary>
        void Send<TMessage>(TMessage message, object token);
    }
}
