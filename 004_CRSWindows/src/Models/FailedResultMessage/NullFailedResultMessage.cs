namespace com.fennozo.CRS.Windows.Models.FailedResultMessage
{
    /// <summary>
    /// Null object: the private constructor keeps it to one shared instance with empty texts, so
    /// callers need no null checks.
    /// </summary>
    public class NullFailedResultMessage : IFailedResultMessage
    {
        public static NullFailedResultMessage Instance { get; } = new NullFailedResultMessage();

        private NullFailedResultMessage()
        {
        }

        public string Header => string.Empty;
        public string Message => string.Empty;
    }
}
