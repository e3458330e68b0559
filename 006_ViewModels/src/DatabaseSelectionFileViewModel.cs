/*
 * Selection archive named from Name, so "A1" gives crs_selection_A1.zip; it is fetched through the
 * base release/name/file Url.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class DatabaseSelectionFileViewModel : UpdateFileViewModel
    {
        public DatabaseSelectionFileViewModel()
        {
        }

        public override string FileName
        {
            get
            {
                return "crs_selection_" + Name + ".zip";
            }
        }
    }
}
