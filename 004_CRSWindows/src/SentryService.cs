/*
 * Sends exceptions to Sentry along with recent log text and, when available, the current license
 * details. The constructor wraps its dependencies in two lambdas, so the log folder and the
 * license are looked up only when LogError runs. LogError reads log lines newest-file-first while
 * loading the license at the same time, then attaches both to the captured event. SetScope
 * separately tags the global Sentry scope with license and device identifiers for a subscription
 * in full mode.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRSSubscription;
using Sentry;

namespace com.fennozo.CRS.Windows;

internal sealed class SentryService
{
    /// <summary>
    /// SetScope and LogError both use this context key, so they write and replace the same license
    /// section.
    /// </summary>
    private static readonly string LicenseInfoSectionName = "CRS LicenseInfo";

    private readonly Func<DirectoryInfo> getLogDirectory;
    private readonly Func<Task<LicenseInfo>> getLicenseInfo;

    public SentryService(
        IDeviceHelperFunctions appDirectories,
        IActivationHelperFunctions activationFunctions,
        ICRSPreferenceService? preferenceService)
    {
        ArgumentNullException.ThrowIfNull(appDirectories);
        // Builds a new DirectoryInfo on each call, so the folder path is read at logging time.
        getLogDirectory = () => new(appDirectories.GetLogFolderPath());

        ArgumentNullException.ThrowIfNull(activationFunctions);
        ArgumentNullException.ThrowIfNull(preferenceService);
        getLicenseInfo = () => GetLicenseInfo(activationFunctions, preferenceService);
    }

    public static void SetScope(SubscriptionInfo? subscriptionInfo)
    {
        // A null subscription, or one not in full mode, changes nothing and leaves earlier tags in
        // place.
        if (subscriptionInfo is not null && subscriptionInfo.InFullMode())
        {
            SentrySdk.ConfigureScope(scope =>
            {
                scope.UnsetTag("LicenseCode");
                scope.UnsetTag("DeviceID");

                scope.SetTag("LicenseCode", subscriptionInfo.LicenseCode);
                scope.SetTag("DeviceID", subscriptionInfo.DeviceID);

                // Removing the section first lets the Add below replace one left by an earlier
                // call.
                scope.Contexts.Remove(LicenseInfoSectionName);
                scope.Contexts.Add(LicenseInfoSectionName, new Dictionary<string,object>
                {
                    ["LicenseCode"] = subscriptionInfo.LicenseCode,
                    ["DeviceID"] = subscriptionInfo.DeviceID
                });
            });
        }
    }

    public async Task LogError(Exception exception, CancellationToken cancellationToken)
    {
        try
        {
            // Lines are capped at 10,000 in total across all files; for example, a 6,000-line
            // newest file and an 8,000-line older file give all 6,000 lines plus the first 4,000
            // of the older one. The token given to AggregateAsync reaches ReadTextAsync through
            // its EnumeratorCancellation parameter.
            var logDataTask = ReadTextAsync(GetLogFiles())
                .Take(10_000)
                .AggregateAsync(new StringBuilder(), (stringBuilder, line) =>
                {
                    stringBuilder.AppendLine(line);
                    return stringBuilder;
                }, cancellationToken);

            // Started before the await, so the license load runs alongside the log read.
            var licenseInfoTask = getLicenseInfo();

            await Task.WhenAll(
                logDataTask.AsTask(),
                licenseInfoTask);

            // Both tasks have finished by this point, so reading Result does not block.
            SentrySdk.CaptureException(exception, scope =>
            {
                var licenseInfo = licenseInfoTask.Result;
                // A null result, from a failed or empty subscription load, leaves out the license
                // section.
                if (licenseInfo is not null)
                {
                    scope.Contexts.Remove(LicenseInfoSectionName);
                    scope.Contexts.Add(LicenseInfoSectionName, licenseInfo);
                }

                scope.Contexts.Add("Windows", new Dictionary<string, object>
                {
                    ["MachineName"] = System.Environment.MachineName
                });

                scope.Level = SentryLevel.Error;

                // The gathered lines are sent as one UTF-8 text attachment.
                scope.AddAttachment(
                    data: Encoding.UTF8.GetBytes(logDataTask.Result.ToString()),
                    fileName: "CRS.Windows.log",
                    type: AttachmentType.Default,
                    contentType: "text/plain");
            });
        }
        catch (Exception ex)
        {
            // If reading logs or loading the license fails, the original exception is still
            // reported, only without the attachment and extra context.
            Console.WriteLine($"Error while logging: {ex.Message}");
            SentrySdk.CaptureException(exception);
        }
    }

    private IEnumerable<FileInfo> GetLogFiles()
    {
        return getLogDirectory()
            .EnumerateFiles("*.log", SearchOption.AllDirectories)
            .OrderByDescending(file => file.LastWriteTime);
    }

    private record LicenseInfo(
        string LicenseCode,
        string ActivationCode,
        string Product,
        string DeviceId,
        string CrsBuildType,
        DateTime? EndDate,
        int RenewalCount);

    private static async Task<LicenseInfo?> GetLicenseInfo(
        IActivationHelperFunctions activationFunctions,
        ICRSPreferenceService preferenceService)
    {
        var currentActivation = activationFunctions.InitialiseActivationObject(
                                    ActivationInformationStoreType.XML,
                                    Source.OFFLINE,
                                    preferenceService.CRSPreferences);

        // A record is built only when the load returns DEFAULT_ERROR and SubscriptionInfo is not
        // null; anything else gives null.
        if (await currentActivation.LoadSubscriptionInfo() != (int)CRSException.Errors.DEFAULT_ERROR
            || currentActivation?.SubscriptionInfo == null)
        {
            return null;
        }

        var si = currentActivation.SubscriptionInfo;

        return new LicenseInfo(
            si.LicenseCode,
            si.ActivationCode,
            si.Product.ToString(),
            si.DeviceID,
            si.BuildType.ToString(),
            si.EndDate,
            si.RenewalCount);
    }

    private static async IAsyncEnumerable<string> ReadTextAsync(
        IEnumerable<FileInfo> textFiles,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        foreach (var textFile in textFiles)
        {
            using var stream = textFile.OpenText();

            while (!stream.EndOfStream
                   && !cancellationToken.IsCancellationRequested)
            {
                // A null line is skipped. The loop ends at end of stream or once cancellation is
                // requested, and each reader is disposed before the next file opens.
                if (await stream.ReadLineAsync(cancellationToken) is { } line)
                {
                    yield return line;
                }
            }
        }
    }
}
