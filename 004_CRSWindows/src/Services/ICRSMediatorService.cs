using System;

namespace com.fennozo.CRS.Windows.Services
{
    /// <summary>
    /// This is a messaging service so that we dont have to hard code classes
    /// </summary>
    public interface ICRSMediatorService
    {
        /// <summary>
        /// When we notify subscribers with a token they recieve a message (Subscribe and Send)
        /// </summary>
        void Notify(String token, Object? args = null);

        /// <summary>
        /// Subscribe classes that would  want to recieve the message
        /// </summary>
        void Subscribe(String token, Action<Object> callback );

        /// <summary>
        /// Unsubscribe to stop receiving a message
        /// </summary>
        void Unsubscribe(String token, Action<Object> callback);

        /// <summary>
        /// Send a response when we receive the red message from the subscriber
        /// </summary>
        /// <returns>object containing the message</returns>
        Object Send(String token);

        /// <summary>
        /// Overload of subscribe that takes a function intead of a Action
        /// </summary>
        void Subscribe(String token, Func<Object> callback );

        /// <summary>
        /// Takes only the token, unlike the overload that names a callback. Notify's args may be
        /// null, so Action callbacks must accept null even though their parameter is typed Object.
        /// </summary>
        void Unsubscribe(String token);
    }
}
