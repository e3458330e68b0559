/*
 * String tokens for handover messages; each constant's value equals its own name, so no two tokens
 * share a value.
 */
namespace com.fennozo.CRS.Windows.Models.Messages
{
    public static class MessageTokens
    {
        public const string HANDOVER_DRAFT_SHELVED = "HANDOVER_DRAFT_SHELVED";
        public const string HANDOVER_CONTINUE_DRAFT = "HANDOVER_CONTINUE_DRAFT";
        public const string HANDOVER_START_NEW_FORM = "HANDOVER_START_NEW_FORM";
        public const string HANDOVER_FORM_SUBMITTED = "HANDOVER_FORM_SUBMITTED";
    }
}
