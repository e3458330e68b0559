/*
 * Declares configuration checks that take an IActivation and an activation-required flag; the full
 * check also accepts an optional progress reporter and a reload flag. Synchronous members test
 * for, load and remove a local config file and expose licence code, type, organisation and offline
 * activation code.
 */
using com.fennozo.CRSSubscription;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
    public interface IConfigServiceHelperFunctions
    {
        Task<bool> CheckConfigurationAsync(IActivation activation, bool requreActivation, IProgress<string> progress = null, bool reloadPreConfig = false);
        Task<bool> CheckInitialConfigurationAsync(IActivation activation, bool requreActivation);
        bool LocalConfigFileExist();
        bool ValidEmbeddedConfigFileAvailable(IActivation activation);
        bool LoadLocalConfig();
        void RemoveLocalConfig();
        string LicenseCode { get; }
        LicenseType CrsLicenseType { get; }
        string Organisation { get; }
        string OfflineActivationCode { get; }
    }
}
