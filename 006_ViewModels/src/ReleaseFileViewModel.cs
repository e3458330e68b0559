/*
 * Release archive named "release_" plus Name plus ".zip", placed directly under the release
 * folder.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class ReleaseFileViewModel : UpdateFileViewModel
    {
        public ReleaseFileViewModel()
        {
        }

        /// <summary>
        /// Unlike the base Url, no Name folder is inserted; Name "5" yields the release folder
        /// followed by release_5.zip.
        /// </summary>
        public override string Url
        {
            get
            {
                return "https://www.fennozo.info/CRSUpdates/" + Release + "/" + FileName;
            }
        }

        public override string? FileName
        {
            get
            {
                return "release_" + Name + ".zip";
            }
        }
    }
}
