/*
 * Collects identity and descriptive data about the Windows machine through WMI, a hard-disk
 * service and the file system. GetFingerPrint joins processor, motherboard and disk identifiers
 * with the OS serial number and a GUID. The GUID is kept in an encrypted crs.bin file in the data
 * folder, which is created on first use and compared against on later runs. GetDeviceInfo builds a
 * DeviceProperties with the machine name, a comma-separated model string, the OS version, free
 * space on the application's drive and a virtual-machine flag, and logs rather than throws when
 * those lookups fail. The private helpers share GetManagementProperty, which reads one property
 * from a WMI class or query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

using com.fennozo.CRS.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.HardwareManagement;
using com.fennozo.CRS.Windows.Services.IdentificationCode;
using com.fennozo.CRS.Windows.Services.IdentificationCode.Models;

using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services;

public class DeviceInfoService : IDeviceInfo
{
    /// <summary>
    /// Returned unchanged by GetSoftwareVersion; it is a fixed string, not read from the assembly
    /// at run time.
    /// </summary>
    private static readonly string assemblyVersion = "5.0.34.0";
    private readonly ILogger<DeviceInfoService> _logger;
    private readonly IFileSystemService _fileSystemService;
    /// <summary>
    /// Write and read services for crs.bin. GetFingerPrint uses the writer only when the file is
    /// missing and the reader otherwise.
    /// </summary>
    private readonly IWriteDataToEncryptedFileBusinessService _writeDataToEncryptedFileBusinessService;
    private readonly IReadEncryptedFileBusinessService _readEncryptedFileBusinessService;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    /// <summary>
    /// Supplies the disk serial number that ends the hardware part of the fingerprint.
    /// </summary>
    private readonly IHarddiskInfoBusinessService _harddiskInfoService;

    /// <summary>
    /// Codes for CRSException.Create: one for a failed WMI property read, and one each for a blank
    /// hardware string or a blank OS serial in GetFingerPrint.
    /// </summary>
    private enum Errors
    {
        GETMANAGEMENTPROPERTY_GENERAL_EXCEPTION = 45701,
        GETFINGERPRINT_INVALIDOPERATION_HARDWAREPROPERTIES = 45702,
        GETFINGERPRINT_INVALIDOPERATION_SERIALNUMBER = 45703
    }

    public DeviceInfoService(ILogger<DeviceInfoService> logger, IFileSystemService fileSystemService, IWriteDataToEncryptedFileBusinessService writeDataToEncryptedFileBusinessService,
        IReadEncryptedFileBusinessService readEncryptedFileBusinessService, IDeviceHelperFunctions deviceHelperFunctions, IHarddiskInfoBusinessService harddiskInfoService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
        _writeDataToEncryptedFileBusinessService = writeDataToEncryptedFileBusinessService ?? throw new ArgumentNullException(nameof(writeDataToEncryptedFileBusinessService));
        _readEncryptedFileBusinessService = readEncryptedFileBusinessService ?? throw new ArgumentNullException(nameof(readEncryptedFileBusinessService));
        _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
        _harddiskInfoService = harddiskInfoService ?? throw new ArgumentNullException(nameof(harddiskInfoService));
    }

    #region public methods

    /// <summary>
    /// Builds the result as hardware properties, then OS serial, then GUID, with no separators.
    /// With hardware ABC, serial 123 and GUID g, FingerPrintString is ABC123g. Returns null when
    /// crs.bin cannot be read or lacks a value. Returns an empty FingerPrintString when the saved
    /// values no longer match. Throws when the hardware string or the serial is blank.
    /// </summary>
    public Fingerprint GetFingerPrint(FPType fingerprintType = FPType.UNKNOWN)
    {
        _logger.LogTrace($"Executing {nameof(DeviceInfoService)}::{nameof(GetFingerPrint)}");

        StringBuilder fingerprintString = new(); // Result of GetFingerPrint
        string hardwareProperties = string.Empty; // Hardware related properties
        string serialnumber = string.Empty; // OS serialnumber
        string generatedGUID = string.Empty; // Generated Guid

        // Get hardware related properties
        hardwareProperties = GetProcessorProperties();
        // Processor, motherboard and disk values are joined in this fixed order, and the joined
        // string is compared as a whole with the one saved in crs.bin. Changing the order would
        // make every existing file mismatch.
        hardwareProperties += GetMotherboardProperties();
        hardwareProperties += GetDiskDriveProperties();

        _logger.LogTrace("Hardware properties: " + hardwareProperties);

        // Get operating system
        serialnumber = (string)new System.Management.ManagementObject(@"Win32_OperatingSystem=@")["SerialNumber"];

        // Property could not be determined, throw exception
        if (!string.IsNullOrWhiteSpace(hardwareProperties))
        {
            fingerprintString.Append(hardwareProperties);
        }
        else { throw CRSException.Create((int)Errors.GETFINGERPRINT_INVALIDOPERATION_HARDWAREPROPERTIES, new InvalidOperationException("hardwareProperties")); }

        if (!string.IsNullOrWhiteSpace(serialnumber))
        {
            // The MD5 of the serial is only logged. The plain serial is what goes into the
            // fingerprint and into crs.bin.
            byte[] hashedSerialnumberArray = MD5.HashData(Encoding.ASCII.GetBytes(serialnumber));
            _logger.LogInformation("GetFingerPrint:: SN Hash: " + BitConverter.ToString(hashedSerialnumberArray));

            // Do not use hash for backward compatibility
            fingerprintString.Append(serialnumber);
        }
        else { throw CRSException.Create((int)Errors.GETFINGERPRINT_INVALIDOPERATION_SERIALNUMBER, new InvalidOperationException("serialnumber")); }

        // the crs.bin file does not exist yet
        string fullFilePath = _fileSystemService.CombinePaths(_deviceHelperFunctions.GetDataFolderPath(), "crs.bin");
        // First run on this data folder: a new random GUID is saved together with the current
        // hardware string and serial, so later runs reuse that same GUID.
        if (!_fileSystemService.FileExists(fullFilePath))
        {
            _logger.LogWarning("GetFingerPrint:: Fingerprint file (crs.bin) not found, creating new one");

            // generate a GUID
            generatedGUID = Guid.NewGuid().ToString();

            // write the file
            FingerPrintModel fingerPrintModel = new()
            {
                HardwareProperties = hardwareProperties,
                Serialnumber = serialnumber,
                UniqueGuid = generatedGUID
            };

            _writeDataToEncryptedFileBusinessService.Execute(fingerPrintModel, fullFilePath);
        }
        else
        {
            // A null model means reading or decrypting failed. The method then returns null
            // without writing a new file.
            FingerPrintModel fingerPrintModel = _readEncryptedFileBusinessService.Execute(fullFilePath);
            if (fingerPrintModel is null)
            {
                _logger.LogWarning("GetFingerPrint:: Failed to read or decrypt fingerprint file (crs.bin)");
                return null;
            }

            if (string.IsNullOrWhiteSpace(fingerPrintModel.HardwareProperties) || string.IsNullOrWhiteSpace(fingerPrintModel.Serialnumber) || string.IsNullOrWhiteSpace(fingerPrintModel.UniqueGuid))
            {
                _logger.LogWarning($"{nameof(GetFingerPrint)}:: Missing property in fingerprint file (crs.bin): HWProperty: {fingerPrintModel.HardwareProperties ?? string.Empty}, Guid: {fingerPrintModel.UniqueGuid ?? string.Empty}");
                return null;
            }

            generatedGUID = fingerPrintModel.UniqueGuid;

            // Check if saved properties are the same as found properties (other than guid)
            if (!AreSavedPropertiesTheSameAsFoundProperties(fingerPrintModel, hardwareProperties, serialnumber))
            {
                _logger.LogWarning("Different machine found");
                fingerprintString.Clear();
                generatedGUID = string.Empty;
            }
        }

        // Appends the new GUID, the saved GUID, or an empty string after a mismatch.
        fingerprintString.Append(generatedGUID);

        return new Fingerprint
        {
            FingerPrintString = fingerprintString.ToString(),
            FingerPrintType = FPType.DEFAULT,
            Error = 0
        };
    }

    /// <summary>
    /// Model is built as "manufacturer, SKU, Windows.Desktop, OS version". If any step in the try
    /// throws, the catch only logs, and the fields keep what was set so far. Model can then be
    /// partly filled, for example "M, ", with FreeAvailableSpace left null and UsingVM false.
    /// SoftwareVersion is read outside the try, so it is always set.
    /// </summary>
    public DeviceProperties GetDeviceInfo()
    {
        _logger.LogTrace($"Executing {nameof(DeviceInfoService)}::{nameof(GetDeviceInfo)}");
        _logger.LogInformation("Get info of device");
        string deviceName = string.Empty;
        StringBuilder model = new();
        string? systemVersion = string.Empty;
        string formFactorType = string.Empty;

        ulong? availableSpace = null;
        bool usingVirtualMachine = false;

        try
        {
            deviceName = Environment.MachineName;
            string manufacturer = "null";
            manufacturer = GetManagementProperty("Manufacturer", classPath: "Win32_ComputerSystem");
            // The SKU comes from the root\wmi namespace through a query. classPath is passed empty
            // so that GetManagementProperty takes the searcher branch.
            string? systemSku = GetManagementProperty("SystemProductName", classPath: string.Empty, queryString: "SELECT * FROM MS_SystemInformation Where InstanceName=\"ROOT\\\\mssmbios\\\\0000_0\"", scopePath: "\\\\.\\ROOT\\WMI");
            model.AppendFormat("{0}, ", manufacturer);
            model.AppendFormat("{0}, ", systemSku);

            // For Clarification see https://github.com/xamarin/Xamarin.Forms/blob/master/Xamarin.Forms.Core/Device.cs
            formFactorType = "Windows.Desktop";
            model.AppendFormat("{0}, ", formFactorType);
            systemVersion = GetSystemVersion();
            model.Append(systemVersion);

            availableSpace = GetAvailableSpaceFreeOfDevice();
            usingVirtualMachine = IsRunningOnVM();
            _logger.LogInformation("Retrieved info device successfully");
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to retrieve info of device");
            _logger.LogError(ex.Message);
        }

        _logger.LogInformation("Return info of device");

        DeviceProperties deviceProperties = new()
        {
            DeviceName = deviceName,
            Model = model.ToString(),
            Platform = XPlatform.WINDOWS_DESKTOP,
            SoftwareVersion = GetSoftwareVersion(),
            DeviceType = XDeviceType.DESKTOP,
            SystemVersion = systemVersion,
            FreeAvailableSpace = availableSpace,
            UsingVM = usingVirtualMachine
        };

        return deviceProperties;
    }

    public string GetSoftwareVersion() => assemblyVersion;

    #endregion

    #region private methods

    private string GetSystemVersion()
    {
        string systemVersion = string.Empty;

        try
        {
            // Any error from the platform abstraction is logged and an empty string is returned.
            systemVersion = Microsoft.DotNet.PlatformAbstractions.RuntimeEnvironment.OperatingSystemVersion;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
        }

        return systemVersion;
    }

    /// <summary>
    /// Measures free space on the drive that holds the application folder. When no root name is
    /// found, availableSpace stays null and Convert.ToUInt64 turns that null into 0, so the method
    /// returns 0 rather than null in that case.
    /// </summary>
    private ulong? GetAvailableSpaceFreeOfDevice()
    {
        DriveInfo driveInfo = null;
        long? availableSpace = null;
        string? baseDirectory = string.Empty;
        string osDrive = string.Empty;
        string? rootName = string.Empty;

        // Drivename is combined with relative appplciation directory to support multidrive platforms
        baseDirectory = AppContext.BaseDirectory;
        rootName = new DirectoryInfo(_fileSystemService.GetDirectoryName(baseDirectory))?.Root?.Name;

        if (!string.IsNullOrWhiteSpace(rootName))
        {
            driveInfo = new DriveInfo(rootName);
            availableSpace = driveInfo.AvailableFreeSpace;
        }

        return Convert.ToUInt64(availableSpace);
    }

    // Classpath or Scopepath with queryString/viewname and no classname
    private string GetManagementProperty(string property, string classPath = null, string queryString = null, string scopePath = null)
    {
        // Stays empty when there are no instances or none has the property. With several
        // instances, each non-null value overwrites the previous one, so the last one wins.
        string result = string.Empty;

        System.Management.ManagementObjectCollection managementObjects;

        if (!string.IsNullOrWhiteSpace(classPath))
        {
            // A non-blank classPath takes priority: all instances of that class are read, and
            // queryString and scopePath are ignored.
            managementObjects = new System.Management.ManagementClass(classPath).GetInstances();
        }
        else
        {
            managementObjects = new System.Management.ManagementObjectSearcher(scopePath, queryString).Get();
        }

        if (managementObjects.Count >= 1)
        {
            foreach (System.Management.ManagementObject item in managementObjects)
            {
                try
                {
                    if (item[property] != null)
                    {
                        result = item[property].ToString();
                    }
                    else
                    {
                        _logger.LogWarning("Property " + property + " not found");
                    }
                }
                catch (Exception ex)
                {
                    // Only errors raised while reading a property are wrapped in a CRSException.
                    // Errors from GetInstances, the query or Count pass through unwrapped.
                    throw CRSException.Create((int)Errors.GETMANAGEMENTPROPERTY_GENERAL_EXCEPTION, ex);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Tries UniqueId, then ProcessorId. Only when both are blank does it fall back to Name, or
    /// Manufacturer if Name is blank, followed by MaxClockSpeed. For example, with no UniqueId or
    /// ProcessorId, Name N and MaxClockSpeed 3000, the result is N3000.
    /// </summary>
    private string GetProcessorProperties()
    {
        string result = GetManagementProperty("UniqueId", "Win32_Processor");

        if (string.IsNullOrWhiteSpace(result))
        {
            result = GetManagementProperty("ProcessorId", "Win32_Processor");

            if (string.IsNullOrWhiteSpace(result))
            {
                result = GetManagementProperty("Name", "Win32_Processor");

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = GetManagementProperty("Manufacturer", "Win32_Processor");
                }

                result += GetManagementProperty("MaxClockSpeed", "Win32_Processor");
            }
        }

        return result;
    }

    private string GetMotherboardProperties()
    {
        // The three values are concatenated with no separator, and a missing value adds an empty
        // string.
        return GetManagementProperty("Model", "Win32_BaseBoard")
            + GetManagementProperty("Manufacturer", "Win32_BaseBoard")
            + GetManagementProperty("SerialNumber", "Win32_BaseBoard");
    }

    private string GetDiskDriveProperties()
    {
        // Only the serial number of the physical disk behind the current drive is used.
        return _harddiskInfoService.GetPhysicalDiskFromCurrentDrive().SerialNumber;
    }

    private bool AreSavedPropertiesTheSameAsFoundProperties(FingerPrintModel fingerPrintModel, string hardwareProperties, string serialnumber)
    {
        bool returnValue = false;

        if (fingerPrintModel.HardwareProperties == hardwareProperties)
        {
            returnValue = true;
        }
        else
        {
            returnValue = false;
        }

        if (fingerPrintModel.Serialnumber == serialnumber)
        {
            returnValue = true;
        }

        return returnValue;
    }

    private bool IsRunningOnVM()
    {
        // Any WMI failure inside HasVmProperties yields false, so an error is reported as not
        // running on a VM.
        bool runningOnVM = HasVmProperties();

        if (runningOnVM)
        {
            _logger.LogInformation("IsRunningOnVM :: VM manufacturer reference found, application is running on a VM");
        }
        else
        {
            _logger.LogInformation("IsRunningOnVM :: No VM properties have been found, application is not running on a VM");
        }

        return runningOnVM;
    }

    private bool HasVmProperties()
    {
        _logger.LogInformation("HasVmProperties :: Start searching for VM properties");

        try
        {
            using System.Management.ManagementObjectSearcher searcher = new ("Select * from Win32_ComputerSystem");
            using System.Management.ManagementObjectCollection items = searcher.Get();
            return CheckManufacturerProperties(items);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "HasVmProperties :: The following exception has been thrown: " + ex.Message + ", VM properties not found");
            return false;
        }
    }

    /// <summary>
    /// Returns true at the first instance that matches any of the tests below. Every test is a
    /// case-insensitive substring match.
    /// </summary>
    private bool CheckManufacturerProperties(System.Management.ManagementObjectCollection items)
    {
        if (items.Count >= 1)
        {
            foreach (var itemProperty in items)
            {
                var manufacturer = itemProperty["Manufacturer"].ToString();
                var model = itemProperty["Model"].ToString();
                _logger.LogInformation($"{nameof(CheckManufacturerProperties)} :: Manufacturer: {manufacturer}, Model: {model}");

                // VMware, QEMU, VirtualBox, KVM, Xen, Parallels
                List<string> VmManufacturers = new()
                {
                    "vmware",
                    "qemu",
                    "kvm",
                    "xen",
                    "parallels",
                };

                // VirtualBox is matched through the model, not the manufacturer list. A
                // manufacturer match alone counts for the listed names, while the first test also
                // needs the model to contain virtual.
                if ((manufacturer.Contains("microsoft corporation", StringComparison.InvariantCultureIgnoreCase) && model.Contains("virtual", StringComparison.InvariantCultureIgnoreCase)) ||
                model.Contains("virtualbox", StringComparison.InvariantCultureIgnoreCase) ||
                VmManufacturers.Any(vmManufacturer => manufacturer.Contains(vmManufacturer, StringComparison.InvariantCultureIgnoreCase)))
                {
                    _logger.LogInformation($"{nameof(CheckManufacturerProperties)} :: Manufacturer '{manufacturer}' or Model '{model}' contains VM property");
                    return true;
                }
            }
        }

        _logger.LogInformation($"{nameof(CheckManufacturerProperties)} :: No manufacturer and/or VM properties found");
        return false;
    }

    #endregion
}
