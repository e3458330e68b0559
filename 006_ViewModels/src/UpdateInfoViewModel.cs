/*
 * Summary of an update holding only its total download size.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class UpdateInfoViewModel
    {
        public long TotalDownloadSize { get; set; }
    }
}
