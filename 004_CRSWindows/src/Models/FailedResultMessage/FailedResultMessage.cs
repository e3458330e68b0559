namespace com.fennozo.CRS.Windows.Models.FailedResultMessage
{
    /// <summary>
    /// An unset Header or Message stays null, unlike the empty strings of the null object.
    /// </summary>
    public class FailedResultMessage : IFailedResultMessage
    {
        public string Header { get; set; }
        public string Message { get; set; }
    }
}
