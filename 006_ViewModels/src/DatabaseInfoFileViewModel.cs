/*
 * Update-list XML file named from Name, so Name "A1" gives update_list_A1.xml; its Url follows the
 * base release/name/file pattern.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class DatabaseInfoFileViewModel : UpdateFileViewModel
    {
        public DatabaseInfoFileViewModel()
        {
        }

        public override string FileName
        {
            get
            {
                return "update_list_" + Name + ".xml";
            }
        }
    }
}
