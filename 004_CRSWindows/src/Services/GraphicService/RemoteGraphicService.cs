/*
 * Fetches a vehicle SVG from the remote graphic service and stores it as a local file, returning
 * that file's URI. GetSvg builds a request from the vehicle id, the size, the optional metadata,
 * and the current language and dark-mode preferences. It takes the file name from the
 * Content-Disposition header and reads the body as UTF-8 text. WriteVehicleOutputAsync then writes
 * that text into the device temp folder and turns the path into a file URI. A 404 from the service
 * reaches the caller as a FileNotFoundException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;

using GraphicServices;

using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;

using VehicleDataAccessServices;

using Dimensions = com.fennozo.CRS.Windows.Services.GraphicService.Interfaces.Dimensions;

namespace com.fennozo.CRS.Windows.Services.GraphicService
{
    public sealed class RemoteGraphicService : IRemoteGraphicService
    {
        private readonly ICRSPreferenceService preferenceService;
        /// <summary>
        /// Taken from the injected http client's Service property, so settings made on it, such as
        /// ReadResponseAsString, live on that shared object.
        /// </summary>
        private readonly GraphicServices.GraphicService graphicService;

        private readonly ILogger<RemoteGraphicService> logger;
        private readonly IDeviceHelperFunctions deviceHelperFunctions;
        private readonly IFileSystemService fileSystemService;

        public RemoteGraphicService(ICRSPreferenceService preferenceService,
                                    GraphicServiceHttpClient graphicServiceHttpClient,
                                    IDeviceHelperFunctions deviceHelperFunctions,
                                    IFileSystemService fileSystemService,
                                    ILogger<RemoteGraphicService> logger
        )
        {
            this.preferenceService = preferenceService;
            this.graphicService = graphicServiceHttpClient.Service;
            this.logger = logger;
            this.deviceHelperFunctions = deviceHelperFunctions;
            this.fileSystemService = fileSystemService;
        }

        public async Task<SvgLink> GetSvg(int crsVehicleId, Dimensions dimensions, SvgMetaData? svgMetaData,
            IProgress<string> progressStatus, CancellationToken cancellationToken
        )
        {
            // Set on every call, before the request is made, rather than once in the constructor.
            graphicService.ReadResponseAsString = true;
            string vehicleSvg;

            GraphicServices.FileResponse response;

            try
            {
                // Preferences are read on each call, so a theme or culture change applies to the
                // next picture requested.
                bool darkMode = this.preferenceService.CRSPreferences.DarkMode;

                // The vehicle id goes out as RecId. The unsigned weight is cast to int?, and it
                // stays null when no metadata is given.
                response = await graphicService.RequestGraphicAsync(
                        preferenceService.CRSPreferences.CultureInfo.TwoLetterISOLanguageName,
                        new GraphicRequest
                        {
                            RecId = crsVehicleId,
                            Dimensions = new GraphicServices.Dimensions()
                            {
                                Height = dimensions.Height,
                                Width = dimensions.Width
                            },
                            PrefersColorScheme = darkMode ? PrefersColorScheme.Dark : PrefersColorScheme.Light,
                            BrowserType = BrowserType.System_Windows_Controls_WebBrowser,
                            RegistrationNumber = svgMetaData?.RegistrationNumber,
                            FuelTypeDescription = svgMetaData?.FuelTypeDescription,
                            WeightInKg = (int?)svgMetaData?.WeightInKg
                        },
                        cancellationToken);
            }
            catch (ApiException exception) when (exception.StatusCode == 404)
            {
                // Only a 404 is mapped, so callers can catch FileNotFoundException to tell a
                // missing picture apart. Other errors propagate unchanged.
                return await Task.FromException<SvgLink>(new FileNotFoundException("Svg not available", exception));
            }
            catch (Exception)
            {
                throw;
            }

            // When the header is absent, the disposition is an empty string and the vehicle file
            // name stays empty.
            string disposition = response.Headers.TryGetValue("Content-Disposition", out var v) ? v.FirstOrDefault(string.Empty) : string.Empty;
            // The encoded FileNameStar is preferred over the quoted FileName, and the extension is
            // stripped. For example, filename="truck7.svg" gives "truck7".
            string vehicleFileName = ContentDispositionHeaderValue.TryParse(disposition, out ContentDispositionHeaderValue? contentDisposition)
                ? Path.GetFileNameWithoutExtension(contentDisposition.FileNameStar ?? contentDisposition.FileName?.Trim('"')) ?? string.Empty
                : string.Empty;

            try
            {
                var responseStreamReader = new StreamReader(response.Stream, Encoding.UTF8);
                vehicleSvg = await responseStreamReader.ReadToEndAsync(cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                throw;
            }

            // Checked after the body is read, so a cancellation is honoured before anything is
            // written to disk.
            if (cancellationToken.IsCancellationRequested)
            {
                return await Task.FromCanceled<SvgLink>(cancellationToken);
            }

            // When the header gave no name, the file is written as vehicle.svg, but the returned
            // SvgLink still carries the empty name.
            return new(await this.WriteVehicleOutputAsync(vehicleSvg, string.IsNullOrWhiteSpace(vehicleFileName) ? "vehicle.svg" : vehicleFileName, cancellationToken), vehicleFileName);
        }

        private async Task<Uri> WriteVehicleOutputAsync(string content, string fileName = "vehicle.svg", CancellationToken cancellationToken = default)
        {
            logger.LogTrace($"Executing {nameof(LocalGraphicService)}::{nameof(this.WriteVehicleOutputAsync)}");

            logger.LogInformation($"{nameof(this.WriteVehicleOutputAsync)}:: Target file = {fileName}");

            // Whitespace-only content also counts as empty and raises error code 51501.
            if (string.IsNullOrWhiteSpace(content))
            {
                logger.LogError($"{nameof(this.WriteVehicleOutputAsync)}:: An empty svg string was found");

                throw CRSException.Create((int)Errors.LOCALGRAPHICSERVICE_WRITEVEHICLEOUTPUT_EMPTY_SVG_CONTENT, new ArgumentNullException(nameof(content)));
            }

            // ChangeExtension adds .svg back to the stripped name, so "truck7" becomes "<temp
            // folder>\truck7.svg". An existing "vehicle.svg" is unchanged.
            string fullpath = Path.Combine(this.deviceHelperFunctions.GetTempFolderPath(), Path.ChangeExtension(fileName, "svg"));

            try
            {
                logger.LogInformation($"{nameof(this.WriteVehicleOutputAsync)}:: Starting write of vehicle content to file");

                // fullpath is already rooted, so Path.Combine returns it unchanged.
                this.fileSystemService.WriteStringToFile(Path.Combine(this.deviceHelperFunctions.GetTempFolderPath(), fullpath), content);
            }
            catch (IOException)
            {
                throw;
            }

            logger.LogInformation($"{nameof(this.WriteVehicleOutputAsync)}:: Transforming filepath for web");

            string drive = fullpath.Substring(0, 1);
            fullpath = fullpath.Replace(drive + ":\\", "file://" + drive.ToLower() + ":/");
            fullpath = fullpath.Replace('\\', '/');

            return new Uri(fullpath);
        }

        /// <summary>
        /// Codes passed to CRSException.Create, cast to int.
        /// </summary>
        private enum Errors
        {
            LOCALGRAPHICSERVICE_WRITEVEHICLEOUTPUT_EMPTY_SVG_CONTENT = 51501
        }
    }
}
