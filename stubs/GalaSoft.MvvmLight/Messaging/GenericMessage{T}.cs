// Stand-in for the GalaSoft.MvvmLight package (MvvmLightLibs), written for this project.
namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// A message that carries a value.
    /// </summary>
    public class GenericMessage<T> : MessageBase
    {
        public GenericMessage(T content)
        {
            Content = content;
        }

        public GenericMessage(object sender, T content)
            : base(sender)
        {
            Content = content;
        }

        /// <summary>
        /// The value the message carries.
        /// </summary>
        public T Content { get; protected set; }
    }
}
