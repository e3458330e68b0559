namespace com.fennozo.CRS.Windows.Models.HandoverProtocol
{
    /// <summary>
    /// A recipient of a submitted handover form.
    /// </summary>
    public class RecipientStatus
    {
        public string RecipientMail { get; set; }
    }
}
