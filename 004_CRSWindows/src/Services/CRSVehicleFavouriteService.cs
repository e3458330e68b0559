/*
 * Stores the user's favourite vehicles as a serialized ObservableCollection<VehicleFavouriteModel>
 * in a file whose path is the device root path joined with the configured file name. Load and Save
 * each check both parts of that path first, and throw a CRSException wrapping a
 * NullReferenceException when either part is blank. Load copies the file's entries into a
 * VehicleListResult. When the file is absent, Load creates it holding an empty collection, so a
 * later Load or Save finds it in place.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.FileSystem;

using Microsoft.Extensions.Options;

namespace com.fennozo.CRS.Windows.Services;

public class CRSVehicleFavouriteService : ICRSVehicleFavouriteService
{
    /// <summary>
    /// Supplies CRSVehicleFavouriteFile, the relative file path that Load and Save each join onto
    /// the device root path.
    /// </summary>
    private readonly AppSettings _appSettings;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly IFileSystemService _fileSystemService;

    public CRSVehicleFavouriteService(IOptions<AppSettings> appSettings, IDeviceHelperFunctions deviceHelperFunctions, IFileSystemService fileSystemService)
    {
        ArgumentNullException.ThrowIfNull(appSettings);
        _appSettings = appSettings.Value;
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
    }

    /// <summary>
    /// On first run the file is created but nothing is added, so the caller gets an empty result
    /// and cannot tell a new file from an empty saved list.
    /// </summary>
    public VehicleListResult Load()
    {
        VehicleListResult result = new();

        if (string.IsNullOrWhiteSpace(_appSettings.CRSVehicleFavouriteFile))
        {
            string message = string.Format(CultureInfo.CurrentCulture, ExceptionStrings.NULL_REFERENCE_DEFAULT, "CRSExtranetInfoFile");
            throw CRSException.Create((int)Errors.LOAD_CRSVEHICLEFAVOURITEFILE_NULL_REFERENCE_EXCEPTION, new NullReferenceException(message));
        }

        if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
        {
            string message = string.Format(CultureInfo.CurrentCulture, ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
            throw CRSException.Create((int)Errors.LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(message));
        }

        string fullPath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSVehicleFavouriteFile);
        if (_fileSystemService.FileExists(fullPath))
        {
            // The deserialized collection is walked and each entry is passed to result.Add; the
            // collection object itself is not returned.
            foreach (VehicleFavouriteModel favouriteCar in _fileSystemService.DeserializeFromFile<ObservableCollection<VehicleFavouriteModel>>(fullPath))
            {
                result.Add(favouriteCar);
            }
        }
        else
        {
            createVehicleFavouriteJsonFile(fullPath);
        }

        return result;
    }

    /// <summary>
    /// Writes vehicleList.Favourites to the same root-relative path that Load reads. The list is
    /// checked before the path, so a null argument gives ArgumentNullException rather than a
    /// CRSException.
    /// </summary>
    public void Save(VehicleListResult vehicleList)
    {
        if (vehicleList is null)
        {
            throw new ArgumentNullException(nameof(vehicleList));
        }

        if (string.IsNullOrWhiteSpace(_appSettings.CRSVehicleFavouriteFile))
        {
            string message = string.Format(CultureInfo.CurrentCulture, ExceptionStrings.NULL_REFERENCE_DEFAULT, "CRSExtranetInfoFile");
            throw CRSException.Create((int)Errors.SAVE_CRSVEHICLEFAVOURITEFILE_NULL_REFERENCE_EXCEPTION, new NullReferenceException(message));
        }

        if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
        {
            string message = string.Format(CultureInfo.CurrentCulture, ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
            throw CRSException.Create((int)Errors.SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION, new NullReferenceException(message));
        }

        string fullPath = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, _appSettings.CRSVehicleFavouriteFile);
        _fileSystemService.SerializeToFile<ObservableCollection<VehicleFavouriteModel>>(fullPath, vehicleList.Favourites);
    }

    /// <summary>
    /// Ensures the file's folder exists, then writes an empty collection. Only the name of the
    /// file's parent folder is joined to RootPath: for RootPath C:\App and file
    /// C:\App\Data\fav.json the parent name is Data, so C:\App\Data is created.
    /// </summary>
    private void createVehicleFavouriteJsonFile(string filePath)
    {
        if (string.IsNullOrWhiteSpace(_deviceHelperFunctions.RootPath))
        {
            string message = string.Format(CultureInfo.CurrentCulture, ExceptionStrings.NULL_REFERENCE_DEFAULT, "RootPath");
            throw CRSException.Create((int)(Errors.CREATEVEHICLEFAVOURITEJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION), new NullReferenceException(message));
        }

        string? directory = _fileSystemService.GetFileInfo(filePath).Directory.Name;
        _fileSystemService.CreateDirectory(_fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, directory));
        // Checked again so that an existing file is never replaced by an empty list.
        if (!_fileSystemService.FileExists(filePath))
        {
            _fileSystemService.SerializeToFile(filePath, new ObservableCollection<VehicleFavouriteModel>());
        }
    }

    /// <summary>
    /// Codes passed to CRSException.Create that tell which method and which check failed.
    /// </summary>
    private enum Errors
    {
        LOAD_CRSVEHICLEFAVOURITEFILE_NULL_REFERENCE_EXCEPTION = 42101,
        LOAD_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42102,
        SAVE_CRSVEHICLEFAVOURITEFILE_NULL_REFERENCE_EXCEPTION = 42103,
        SAVE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42104,
        SAVE_DIRECTORY_NOT_FOUND_EXCEPTION = 42105,
        SAVE_FILE_NOT_FOUND_EXCEPTION = 42106,
        SAVE_ARGUMENT_NULL_EXCEPTION = 42107,
        SAVE_ARGUMENT_EXCEPTION = 42108,
        SAVE_GENERAL_EXCEPTION = 42109,
        CREATEVEHICLEFAVOURITEJSONFILE_ROOTPATH_NULL_REFERENCE_EXCEPTION = 42110,
    }
}
