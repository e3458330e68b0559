// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// Delivers a message to the actions registered for exactly its type and an equal token
    /// (no token matches only registrations without one). Actions are held by strong references.
    /// </summary>
    public class Messenger : IMessenger
    {
        private readonly object _registrationsLock = new object();
        private readonly List<Registration> _registrations = new List<Registration>();

        /// <summary>
        /// The messenger shared by the whole application.
        /// </summary>
        public static IMessenger Default { get; } = new Messenger();

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            Register(recipient, null, action);
        }

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (_registrationsLock)
            {
                _registrations.Add(new Registration(typeof(TMessage), token, action));
            }
        }

        public void Send<TMessage>(TMessage message)
        {
            Send(message, null);
        }

        public void Send<TMessage>(TMessage message, object token)
        {
            List<Registration> matches;
            lock (_registrationsLock)
            {
                // A copy, so handlers may register while the message is delivered.
                matches = _registrations
                    .Where(r => r.MessageType == typeof(TMessage) && Equals(r.Token, token))
                    .ToList();
            }

            foreach (Registration registration in matches)
            {
                ((Action<TMessage>)registration.Action)(message);
            }
        }

        private sealed record Registration(Type MessageType, object Token, Delegate Action);
    }
}
