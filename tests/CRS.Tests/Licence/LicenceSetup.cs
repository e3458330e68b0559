using System.Net.Http;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals.Constants.Enums;
using com.fennozo.CRSSubscription;
using CRS.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace CRS.Tests.Licence;

/// <summary>
/// The licence objects as ActivationHelperFunctions makes them (InitialiseActivationObject, GenerateActivationInformationAsync),
/// with the licence files in a temporary folder, the subscription service at the stand-in and the hardware (WMI) left out.
/// ActivationHelperFunctions itself needs INotificationDialogService, whose ShowDialog names WPF's MessageBoxResult, so
/// it cannot be built where WPF is missing.
/// </summary>
public sealed class LicenceSetup : IDisposable
{
    public LicenceSetup()
    {
        AppConfiguration.Instance.SubscriptionServiceBaseAddress = StubServer.Url("subscription");
        RootPath = Directory.CreateTempSubdirectory("crs-licence-").FullName;
        var httpClientFactory = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
        Activation = ActivationFactory.Make(ActivationInformationStoreType.XML, httpClientFactory);
        Activation.StoreSettings.SetInfoSettings(RootPath);
        IdentificationCode = new CRSIdentificationCodeService(NullLogger<CRSIdentificationCodeService>.Instance, Fake<IDeviceInfo>.Create((m, _) =>
            m.Name == nameof(IDeviceInfo.GetFingerPrint)
                ? new Fingerprint { FingerPrintString = "BFEBFBFF000906EA-Z390-00330-80000-00000-AAOEM", FingerPrintType = FPType.DEFAULT }
                : null));
    }

    public string RootPath { get; }

    public Activation Activation { get; }

    public ICRSIdentificationCodeService IdentificationCode { get; }

    /// <summary>The request for <paramref name="licenceCode"/> on this device, as GenerateActivationInformationAsync fills it.</summary>
    public ActivationInformation Request(string licenceCode, CRSProduct product, DateTime endDate) => new()
    {
        IDCode = IdentificationCode.CreateIdCode(licenceCode),
        LicenseCode = licenceCode,
        Product = product,
        EndDate = endDate,
        BuildType = CRSBuildType.Standard,
        ComputerName = "TEST-PC",
        SoftwareVersion = "5.0.34.0",
        DatabaseVersion = "Unknown",
        Platform = CRSFunctions.XPlatformOSToPlatformOS(XPlatform.WINDOWS_DESKTOP),
        DeviceType = CRSFunctions.XDeviceTypeToDeviceType(XDeviceType.DESKTOP),
        ModelName = "Test, Test, Windows.Desktop",
    };

    public void Dispose() => Directory.Delete(RootPath, recursive: true);
}
