/*
 * Plain settable holders for configuration values: AppSettings carries file names, folder names
 * and a list of file extensions, and KeyVaultSecretNames carries two secret names plus a constant
 * whose text matches the class name.
 */
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.AppSettingsOptions
{
    public class AppSettings
    {
        public string CRSPreferenceFile { get; set; }
        public string CRSExtranetInfoFile { get; set; }
        public string CRSVehicleFavouriteFile { get; set; }
        public string VisAvailableCountriesJsonFile { get; set; }
        public string CRSSchedulerInfoFile { get; set; }
        public string DataFolder { get; set; }
        public string TempFolder { get; set; }
        public string LogosFolder { get; set; }
        public string LogFolder { get; set; }
        public string LicenceAgreementFolder { get; set; }
        public string PrivacyStatementFolder { get; set; }
        public string FAQFolder { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until something assigns a list.
        /// </summary>
        public List<string> ExtensionsToRemove { get; set; }
    }

    public class KeyVaultSecretNames
    {
        public const string KeyVault = "KeyVaultSecretNames";
        public string ConnectionStringAzureStorageProd { get; set; }
        public string AppSettingsAuthenticationSecret { get; set; }
    }
}
