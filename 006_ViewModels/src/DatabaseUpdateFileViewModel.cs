/*
 * Database update file named from its vehicle file number plus ".mpfz", and located by update
 * package instead of Name.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public class DatabaseUpdateFileViewModel : UpdateFileViewModel
    {
        public override string FileName => VehicleFileNr + ".mpfz";

        public string? Version { get; set; }

        public string Status { get; set; }

        public string UpdatePackage { get; set; }

        public string VehicleFileNr { get; set; }

        /// <summary>
        /// The path runs release, then update package, then file name, so Name plays no part in
        /// this file's location.
        /// </summary>
        public override string Url => $"https://www.fennozo.info/CRSUpdates/{Release}/{UpdatePackage}/{FileName}";
    }
}
