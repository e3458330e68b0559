/*
 * Maps a long string id to its text; both settable.
 */
namespace com.fennozo.CRSData.Local.Models
{
    public class trans_text
    {
        public long str_id { get; set; }
        public string text { get; set; }
    }
}
