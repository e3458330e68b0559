namespace com.fennozo.CRS.Windows.Models.HandoverProtocol
{
    /// <summary>
    /// A recipient the handover form is sent to.
    /// </summary>
    public class RecipientSubmitModel
    {
        /// <summary>
        /// The attachment preference is Linked when none is passed. The address is stored exactly
        /// as given.
        /// </summary>
        public RecipientSubmitModel(string emailAddress,
            RecipientAttachmentPreference attachmentPreference = RecipientAttachmentPreference.Linked)
        {
            EmailAddress = emailAddress;
            AttachmentPreference = attachmentPreference;
        }

        public string EmailAddress { get; set; }

        public RecipientAttachmentPreference AttachmentPreference { get; set; }
    }
}
