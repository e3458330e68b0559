using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSGlobals.Constants.Enums;
using CRS.Tests.Support;
using Microsoft.Extensions.DependencyInjection;

namespace CRS.Tests.Licence;

/// <summary>
/// The licence services as the program registers them (<see cref="AppServices"/>), with the machine moved aside: the
/// program folder (CommonApplicationData) is a temporary folder whose preference file points the subscription service at
/// the stand-in, and the hardware fingerprint (WMI) is fixed.
/// </summary>
public sealed class LicenceSetup : IDisposable
{
    public LicenceSetup()
    {
        var services = AppServices.Register();
        // Every folder the program asks for lies inside the temporary folder, and other members
        // return null.
        services.AddSingleton(Fake<IDeviceHelperFunctions>.Create((method, _) => method.Name switch
        {
            "get_RootPath" => Folder,
            "GetDataFolderPath" => Path.Combine(Folder, "Data"),
            "GetDatabasePath" => Path.Combine(Folder, "Data", "crs_selection.sqlite"),
            "GetTempFolderPath" => Path.Combine(Folder, "Temp"),
            _ => null,
        }));
        // The fingerprint is fixed, so results do not depend on the machine running the tests.
        services.AddSingleton(Fake<IDeviceInfo>.Create((method, _) => method.Name switch
        {
            nameof(IDeviceInfo.GetFingerPrint) => new Fingerprint { FingerPrintString = "BFEBFBFF000906EA-Z390-00330-80000-00000-AAOEM", FingerPrintType = FPType.DEFAULT },
            nameof(IDeviceInfo.GetDeviceInfo) => new DeviceProperties { DeviceName = "TEST-PC", SoftwareVersion = "5.0.34.0", Platform = XPlatform.WINDOWS_DESKTOP, DeviceType = XDeviceType.DESKTOP, Model = "Test, Test, Windows.Desktop" },
            _ => null,
        }));
        Services = services.BuildServiceProvider();

        Directory.CreateDirectory(Path.Combine(Folder, "Settings"));
        // This is saved through the program's own preference service, and only the subscription
        // address is set.
        Services.GetRequiredService<ICRSPreferenceService>().Save(new CRSPreferences { SubServiceBaseAddress = StubServer.Url("subscription") });
    }

    /// <summary>
    /// Auto-property initialisers run before the constructor body, so Folder is already set when
    /// the constructor uses it.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("crs-licence-").FullName;

    public ServiceProvider Services { get; }

    /// <summary>ActivationHelperFunctions as the pages and AutomaticActivationService get it: its activation object made on the folder.</summary>
    public IActivationHelperFunctions Helper => Services.GetRequiredService<IActivationHelperFunctions>();

    public CRSPreferences Preferences => Services.GetRequiredService<ICRSPreferenceService>().Load();

    public void Dispose()
    {
        // The provider goes first, then the folder it worked in.
        Services.Dispose();
        Directory.Delete(Folder, recursive: true);
    }
}
