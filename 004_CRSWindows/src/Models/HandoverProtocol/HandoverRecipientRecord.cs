namespace com.fennozo.CRS.Windows.Models.HandoverProtocol
{
    /// <summary>
    /// A recently used recipient, kept on the file system for suggestions.
    /// </summary>
    public class HandoverRecipientRecord
    {
        public string EmailAddress { get; set; }

        public int TimesUsed { get; set; }

        public RecipientAttachmentPreference RecipientAttachmentPreference { get; set; }
    }
}
