/*
 * Declares device details: a root path, two administrator checks and one getter per storage
 * folder, each returning a path string, with logging inherited from IGlobalHelperFunctions.
 */
namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public interface IDeviceHelperFunctions : IGlobalHelperFunctions
    {
        string RootPath { get; }
        bool IsUserAdministratorAndIsElevated { get; }

        string GetDatabasePath();
        string GetDataFolderPath();
        string GetTempFolderPath();
        string GetDownloadFolderPath();
        string GetLogosFolderPath();
        string GetLogFolderPath();
        string GetLicenceAgreementFolderPath();
        string GetPrivacyStatementFolderPath();
        string GetFAQFolderPath();
        bool IsUserAdministrator();

    }
}
