using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using com.fennozo.CRS.Windows.Models.Exceptions;
namespace com.fennozo.CRS.Windows.Services.FileSystem;

/// <summary>
/// CRS file system service
/// </summary>
public class FileSystemService : IFileSystemService
{
    /// <summary>
    /// Error codes for this service, cast to int and passed to CRSException.Create. Each method has
    /// its own group, so a caller can read the code to see which method failed and which kind of
    /// failure occurred, while the wrapped inner exception still carries the framework's details.
    /// </summary>
    private enum Errors
    {
        // File exists
        FILEEXISTS_FILEPATH_ARGUMENT_NULL = 43701,
        // Directory exists
        FOLDEREXISTS_DIRECTORYPATH_ARGUMENT_NULL = 43702,

        // Delete file
        DELETEFILE_ARGUMENT_NULL_EXCEPTION = 43704,
        /// <summary>
        /// The DELETEFILE_ codes are produced only by the catch clauses in DeleteFile. A blank path
        /// never reaches them, because FileExists throws its own FILEEXISTS_ code first and that
        /// exception is rethrown unchanged.
        /// </summary>
        DELETEFILE_ARGUMENT_EXCEPTION = 43705,
        DELETEFILE_DIR_NOT_FOUND_EXCEPTION = 43706,
        DELETEFILE_IO_EXCEPTION = 43707,
        DELETEFILE_GENERAL_EXCEPTION = 43708,

        // Get filename
        GETFILENAME_FILEPATH_ARGUMENT_NULL = 43709,
        GETFILENAME_GENERAL_EXCEPTION = 43710,

        // Get pathname
        GETPATHFROMFILE_FILEPATH_ARGUMENT_NULL = 43711,
        GETPATHFROMFILE_GENERAL_EXCEPTION = 43712,

        // Copy file
        COPYFILE_SOURCEFILENAME_ARGUMENT_NULL = 43713,
        COPYFILE_DESTINATIONFILENAME_ARGUMENT_NULL = 43714,
        COPYFILE_GENERAL_EXCEPTION = 43715,

        // Copy file async
        [Obsolete]
        COPYFILEASYNC_SOURCEFILENAME_ARGUMENT_NULL = 43716,
        [Obsolete]
        COPYFILEASYNC_DESTINATION_ARGUMENT_NULL = 43717,
        [Obsolete]
        COPYFILEASYNC_ARGUMENT_NULL_EX = 43718,
        [Obsolete]
        COPYFILEASYNC_NOTSUPPORTED_EX = 43719,
        [Obsolete]
        COPYFILEASYNC_ARGUMENTOUTOFRANGE_EX = 43720,
        [Obsolete]
        COPYFILEASYNC_FILENOTFOUND_EX = 43721,
        [Obsolete]
        COPYFILEASYNC_SECURITY_EX = 43722,
        [Obsolete]
        COPYFILEASYNC_DIRECTORYNOTFOUND_EX = 43723,
        [Obsolete]
        COPYFILEASYNC_UNAUTHACCESS_EX = 43724,
        [Obsolete]
        COPYFILEASYNC_OBJDISPOSED_EX = 43725,
        [Obsolete]
        COPYFILEASYNC_PATHTOOLONG_EX = 43726,
        [Obsolete]
        COPYFILEASYNC_GENERAL_EX = 43727,

        // Write string to file
        WRITESTRINGTOFILE_ARGUMENTNULL_EXCEPTION = 43728,
        WRITESTRINGTOFILE_ARGUMENT_EXCEPTION = 43729,
        WRITESTRINGTOFILE_PATHTOOLONG_EXCEPTION = 43730,
        WRITESTRINGTOFILE_DIRECTORYNOTFOUND_EXCEPTION = 43731,
        WRITESTRINGTOFILE_IO_EXCEPTION = 43732,
        WRITESTRINGTOFILE_UNAUTHORIZEDACCESS_EXCEPTION = 43733,
        WRITESTRINGTOFILE_NOTSUPPORTED_EXCEPTION = 43734,
        WRITESTRINGTOFILE_SECURITY_EXCEPTION = 43735,
        WRITESTRINGTOFILE_GENERAL_EXCEPTION = 43736,

        // Read string from file
        READSTRINGFROMFILE_FILEPATH_ARGUMENT_NULL = 43737,
        /// <summary>
        /// The READSTRINGFROMFILE_ group has no code for a missing file or directory, because
        /// ReadStringFromFile returns an empty string in those cases instead of throwing.
        /// </summary>
        READSTRINGFROMFILE_ARGUMENTNULL_EXCEPTION = 43738,
        READSTRINGFROMFILE_ARGUMENT_EXCEPTION = 43739,
        READSTRINGFROMFILE_PATHTOOLONG_EXCEPTION = 43740,
        READSTRINGFROMFILE_IO_EXCEPTION = 43741,
        READSTRINGFROMFILE_UNAUTHORIZEDACCESS_EXCEPTION = 43742,
        READSTRINGFROMFILE_NOTSUPPORTED_EXCEPTION = 43743,
        READSTRINGFROMFILE_SECURITY_EXCEPTION = 43744,
        READSTRINGFROMFILE_GENERAL_EXCEPTION = 43745,

        // Create directory
        CREATEDIRECTORY_PATH_TOO_LONG_EXCEPTION = 43746,
        CREATEDIRECTORY_IO_EXCEPTION = 43747,
        CREATEDIRECTORY_UNAUTHORIZED_ACCESS_EXCEPTION = 43748,
        CREATEDIRECTORY_NOT_SUPPORTED_EXCEPTION = 43749,
        CREATEDIRECTORY_GENERAL_EXCEPTION = 43750,

        // Combine paths
        COMBINEPATHS_ARGUMENT_NULL_EXCEPTION = 43751,
        /// <summary>
        /// Both CombinePaths overloads share these two codes. The two-argument overload forwards to
        /// the params overload and has no catch clauses of its own.
        /// </summary>
        COMBINEPATHS_ARGUMENT_EXCEPTION = 43752,

        // Save
        SAVE_PERSISTFILE_ARGUMENT_NULL = 43753,
        SAVE_FILEPATH_ARGUMENT_NULL = 43754,
        SAVE_GENERAL_SAVE_EXCEPTION = 43755,

        // Create file
        CREATEFILE_ARGUMENT_EXCEPTION = 43756,
        /// <summary>
        /// The plain CREATEFILE_ codes belong to the CreateFile overload that takes a buffer size,
        /// which ExtractFromResource also uses. When the extraction fails while opening its output,
        /// the caller sees one of these codes rather than an EXTRACTFROMRESOURCE_ code.
        /// </summary>
        CREATEFILE_UNAUTHORIZED_ACCESS_EXCEPTION = 43757,
        CREATEFILE_PATH_TOO_LONG_EXCEPTION = 43758,
        CREATEFILE_DIRECTORYNOTFOUND_EXCEPTION = 43759,
        CREATEFILE_IO_EXCEPTION = 43760,
        CREATEFILE_NOT_SUPPORTED_EXCEPTION = 43761,
        CREATEFILE_GENERAL_EXCEPTION = 43762,

        // Get content of directory
        GETDIRECTORYCONTENT_FILEPATH_ARGUMENT_NULL = 43763,
        GETDIRECTORYCONTENT_SEARCHPATTERN_ARGUMENT_NULL = 43764,
        GETDIRECTORYCONTENT_ARGUMENT_NULL_EXCEPTION = 43765,
        GETDIRECTORYCONTENT_ARGUMENT_EXCEPTION = 43766,
        GETDIRECTORYCONTENT_UNAUTHORIZED_ACCESS_EXCEPTION = 43767,
        GETDIRECTORYCONTENT_PATH_TOO_LONG_EXCEPTION = 43768,
        GETDIRECTORYCONTENT_DIRECTORY_NOT_FOUND_EXCEPTION = 43769,
        GETDIRECTORYCONTENT_IO_EXCEPTION = 43770,
        GETDIRECTORYCONTENT_GENERAL_EXCEPTION = 43771,

        // Get FileInfo
        GETFILEINFO_ARGUMENT_NULL_EXCEPTION = 43772,
        GETFILEINFO_ARGUMENT_EXCEPTION = 43773,
        GETFILEINFO_UNAUTHORIZED_ACCESS_EXCEPTION = 43774,
        GETFILEINFO_PATH_TOO_LONG_EXCEPTION = 43775,
        GETFILEINFO_DIRECTORY_NOT_FOUND_EXCEPTION = 43776,
        GETFILEINFO_NOT_SUPPORTED_EXCEPTION = 43777,
        GETFILEINFO_GENERAL_EXCEPTION = 43778,
        GETFILEINFO_FILENAME_ARGUMENT_NULL = 43779,

        // Get directory name
        GETDIRECTORYNAME_ARGUMENT_EXCEPTION = 43780,
        GETDIRECTORYNAME_PATH_TOO_LONG_EXCEPTION = 43781,
        GETDIRECTORYNAME_GENERAL_EXCEPTION = 43782,
        GETDIRECTORYNAME_FILEPATH_ARGUMENT_NULL = 43783,

        // Get full path
        GETFULLPATH_FILEPATH_ARGUMENT_NULL = 43784,
        GETFULLPATH_ARGUMENT_EXCEPTION = 43785,
        GETFULLPATH_PATH_TOO_LONG_EXCEPTION = 43786,
        GETFULLPATH_GENERAL_EXCEPTION = 43787,

        // Open text file
        OPENTEXTFILE_FILEPATH_ARGUMENT_NULL = 43788,
        OPENTEXTFILE_ARGUMENT_NULL_EXCEPTION = 43789,
        OPENTEXTFILE_ARGUMENT_EXCEPTION = 43790,
        OPENTEXTFILE_UNAUTHORIZED_ACCESS_EXCEPTION = 43791,
        OPENTEXTFILE_PATH_TOO_LONG_EXCEPTION = 43792,
        OPENTEXTFILE_DIR_NOT_FOUND_EXCEPTION = 43793,
        OPENTEXTFILE_FILE_NOT_FOUND_EXCEPTION = 43794,
        OPENTEXTFILE_NOT_SUPPORTED_EXCEPTION = 43795,
        OPENTEXTFILE_GENERAL_EXCEPTION = 43796,

        // Create text file
        CREATETEXTFILE_FILEPATH_ARGUMENT_NULL = 43797,
        CREATETEXTFILE_ARGUMENT_NULL_EXCEPTION = 43798,
        CREATETEXTFILE_ARGUMENT_EXCEPTION = 43799,
        CREATETEXTFILE_UNAUTHORIZED_ACCESS_EXCEPTION = 47201,
        CREATETEXTFILE_PATH_TOO_LONG_EXCEPTION = 47202,
        CREATETEXTFILE_DIR_NOT_FOUND_EXCEPTION = 47203,
        CREATETEXTFILE_NOT_SUPPORTED_EXCEPTION = 47204,
        CREATETEXTFILE_GENERAL_EXCEPTION = 47205,

        // Read all text from file
        READALLTEXTFROMFILEASYNC_PATH_ARGUMENT_NULL = 47206,
        /// <summary>
        /// Used only by ReadStringFromFileAsync, whose single catch clause handles
        /// AggregateException.
        /// </summary>
        READALLTEXTFROMFILEASYNC_AGGREGATE_EXCEPTION = 47207,

        // Create file
        CREATEFILE_FILEPATH_ARGUMENT_NULL = 47208,

        // Create file2
        CREATEFILE2_FILEPATH_ARGUMENT_NULL = 47209,
        /// <summary>
        /// The CREATEFILE2_ codes belong to the single-argument CreateFile overload, which
        /// SerializeToFile does not use but UnsafeWriteToFileAsync does.
        /// </summary>
        CREATEFILE2_ARGUMENT_EXCEPTION = 47210,
        CREATEFILE2_UNAUTHORIZED_ACCESS_EXCEPTION = 47211,
        CREATEFILE2_PATH_TOO_LONG_EXCEPTION = 47212,
        CREATEFILE2_DIRECTORYNOTFOUND_EXCEPTION = 47213,
        CREATEFILE2_IO_EXCEPTION = 47214,
        CREATEFILE2_NOT_SUPPORTED_EXCEPTION = 47215,
        CREATEFILE2_GENERAL_EXCEPTION = 47216,

        // Create file3
        CREATEFILE3_PATH_ARGUMENT_NULL = 47217,
        /// <summary>
        /// The CREATEFILE3_ codes belong to the CreateFile overload that takes a FileMode and a
        /// FileAccess.
        /// </summary>
        CREATEFILE3_ARGUMENT_EXCEPTION = 47218,
        CREATEFILE3_UNAUTHORIZED_ACCESS_EXCEPTION = 47219,
        CREATEFILE3_DIRECTORYNOTFOUND_EXCEPTION = 47220,
        CREATEFILE3_IO_EXCEPTION = 47221,
        CREATEFILE3_NOT_SUPPORTED_EXCEPTION = 47222,
        CREATEFILE3_SECURITY_EXCEPTION = 47223,
        CREATEFILE3_GENERAL_EXCEPTION = 47224,

        // Extract from ressource
        EXTRACTFROMRESOURCE_ASSEMBLY_ARGUMENT_NULL = 47225,
        /// <summary>
        /// The EXTRACTFROMRESOURCE_ argument codes are for the three guards at the top of
        /// ExtractFromResource. The exception codes that follow are for the catch clauses around
        /// the resource copy.
        /// </summary>
        EXTRACTFROMRESOURCE_RESOURCEPATH_ARGUMENT_NULL = 47226,
        EXTRACTFROMRESOURCE_OUTPUTPATH_ARGUMENT_NULL = 47227,
        EXTRACTFROMRESOURCE_ARGUMENT_NULL_EXCEPTION = 47228,
        EXTRACTFROMRESOURCE_ARGUMENT_EXCEPTION = 47229,
        EXTRACTFROMRESOURCE_BAD_IMAGE_EXCEPTION = 47230,
        EXTRACTFROMRESOURCE_FILE_LOAD_EXCEPTION = 47231,
        EXTRACTFROMRESOURCE_FILE_NOT_FOUND_EXCEPTION = 47232,
        EXTRACTFROMRESOURCE_IO_EXCEPTION = 47233,
        EXTRACTFROMRESOURCE_NOT_IMPLEMENTED_EXCEPTION = 47234,
        EXTRACTFROMRESOURCE_OBJECT_DISPOSED_EXCEPTION = 47235,
        EXTRACTFROMRESOURCE_GENERAL_EXCEPTION = 47236,

        // Serialize to file
        SERIALIZETOFILE_FILEPATH_ARGUMENT_NULL = 47237,
        /// <summary>
        /// The SERIALIZETOFILE_ codes: one for a blank path, one for a null object, and a general
        /// code for anything Json.NET or the writer throws. A CRSException from CreateTextFile
        /// keeps its own code.
        /// </summary>
        SERIALIZETOFILE_OBJ_ARGUMENT_NULL = 47238,
        SERIALIZETOFILE_GENERAL_EXCEPTION = 47239,

        // Deserialize from file
        DESERIALIZEFROMFILE_FILEPATH_ARGUMENT_NULL = 47240,
        [Obsolete]
        DESERIALIZEFROMFILEASYNC_FILEPATH_ARGUMENT_NULL = 47241,

        // Write string To File
        WRITESTRINGTOFILE_FILEPATH_ARGUMENT_NULL = 47242,
        /// <summary>
        /// A string that is null, empty or only whitespace is refused with this code, so
        /// WriteStringToFile cannot be used to empty a file.
        /// </summary>
        WRITESTRINGTOFILE_STRINGTOWRITE_ARGUMENT_NULL = 47243,

        // create directory
        CREATEDIRECTORY_DIRECTORYPATH_ARGUMENT_NULL = 47244,

        // Read all bytes
        READALLBYTES_PATH_ARGUMENT_NULL = 47245,
        /// <summary>
        /// The READALLBYTES_ codes. ReadAllBytes has no general catch, so it has no general code
        /// either.
        /// </summary>
        READALLBYTES_ARGUMENT_NULL_EXCEPTION = 47246,
        READALLBYTES_ARGUMENT_EXCEPTION = 47247,
        READALLBYTES_PATH_TOO_LONG_EXCEPTION = 47248,
        READALLBYTES_DIRECTORY_NOT_FOUND_EXCEPTION = 47249,
        READALLBYTES_UNAUTHORIZED_ACCESS_EXCEPTION = 47250,
        READALLBYTES_FILE_NOT_FOUND_EXCEPTION = 47251,
        READALLBYTES_IO_EXCEPTION = 47252,
        READALLBYTES_NOT_SUPPORTED_EXCEPTION = 47253,
        READALLBYTES_SECURITY_EXCEPTION = 47254,

        // Delete Directory
        DELETEDIRECTORY_ARGUMENT_NULL_EXCEPTION = 47255,
        /// <summary>
        /// The DELETEDIRECTORY_ codes mirror the DELETEFILE_ codes, one for each catch clause in
        /// DeleteDirectory.
        /// </summary>
        DELETEDIRECTORY_ARGUMENT_EXCEPTION = 47256,
        DELETEDIRECTORY_DIR_NOT_FOUND_EXCEPTION = 47257,
        DELETEDIRECTORY_IO_EXCEPTION = 47258,
        DELETEDIRECTORY_GENERAL_EXCEPTION = 47259,

    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="logger"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public FileSystemService(
        ILogger<FileSystemService> logger)
    {

        // Unlike every other guard in the class, this throws a plain ArgumentNullException rather
        // than a CRSException. A missing logger therefore fails at construction, and the methods
        // that log never need a null check.
        if (logger == null)
            throw new ArgumentNullException(nameof(logger));
        this._logger = logger;
    }

    /// <summary>
    /// Logger.
    /// </summary>
    private ILogger<FileSystemService> _logger;

    /// <summary>
    /// Returns the file or directory separator character as char.
    /// </summary>
    public char DirectorySeparatorChar
    {
        // Passes through the platform separator, which is a backslash on Windows and a forward
        // slash on Unix-like systems.
        get { return Path.DirectorySeparatorChar; }
    }

    /// <summary>
    /// Check if a file exists.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns>bool</returns>
    public bool FileExists(string filePath)
    {
        // Whitespace-only input counts as missing. For example, "  " raises
        // FILEEXISTS_FILEPATH_ARGUMENT_NULL, whereas File.Exists on its own would simply return
        // false.
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.FILEEXISTS_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        // File.Exists returns false instead of throwing when the path is invalid or access is
        // denied, and it also returns false when the path names a directory.
        return File.Exists(filePath);
    }

    /// <summary>
    /// Check if a directory exists.
    /// </summary>
    /// <param name="directoryPath"></param>
    /// <returns>bool</returns>
    public bool DirectoryExists(string directoryPath)
    {
        // The same whitespace rule as FileExists. A blank path raises a CRSException rather than
        // returning false.
        if (String.IsNullOrWhiteSpace(directoryPath))
        {
            throw CRSException.Create(
                (int)Errors.FOLDEREXISTS_DIRECTORYPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(directoryPath)));
        }

        // Directory.Exists returns false when the path names a file, so DeleteDirectory called on
        // a file path logs "not found" and returns.
        return Directory.Exists(directoryPath);
    }

    /// <summary>
    /// Delete a file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="Exception"></exception>
    public void DeleteFile(string filePath)
    {
        _logger.LogTrace("Executing FileSystemService::DeleteFile");
        _logger.LogInformation("Try to delete file");

        try
        {
            // A blank path makes FileExists throw a CRSException, which the CRSException catch
            // below rethrows unchanged. A missing file is not an error: the method logs a warning
            // and returns, so deleting the same file twice is harmless.
            if (!this.FileExists(filePath))
            {
                _logger.LogWarning($"File to delete not found: {filePath}");
                return;
            }

            _logger.LogInformation($"Delete file: {filePath}");

            // File.Delete throws UnauthorizedAccessException for a read-only file or when access
            // is denied. No clause catches that type by name, so it ends in the general catch with
            // DELETEFILE_GENERAL_EXCEPTION.
            File.Delete(filePath);

            _logger.LogInformation("File deleted successfully");
        }
        catch (ArgumentNullException ex)
        {
            // The catch clauses run from most to least specific: ArgumentNullException before its
            // base ArgumentException, and DirectoryNotFoundException before its base IOException.
            // Reordering them would send every exception to the base-type code.
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEFILE_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEFILE_ARGUMENT_EXCEPTION, ex);
        }
        catch (CRSException)
        {
            // Rethrows a CRSException from FileExists without wrapping it, so its FILEEXISTS_ code
            // reaches the caller. Without this clause, the general catch would wrap it under
            // DELETEFILE_GENERAL_EXCEPTION.
            _logger.LogWarning("Failed to delete file");
            throw;
        }
        catch (DirectoryNotFoundException ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEFILE_DIR_NOT_FOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEFILE_IO_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEFILE_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Delete directory with subdirecotries and files
    /// </summary>
    /// <param name="directoryPath"></param>
    /// <param name="recursive"></param>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="CRSException"></exception>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="Exception"></exception>
    public void DeleteDirectory(string directoryPath, bool recursive = false)
    {
        _logger.LogTrace("Executing FileSystemService::DeleteFile");
        _logger.LogInformation("Try to delete file");

        try
        {
            // A blank path raises the DirectoryExists code, which the CRSException clause rethrows
            // unchanged. A path that does not exist, or that names a file, is logged and ignored.
            if (!DirectoryExists(directoryPath))
            {
                _logger.LogWarning($"Directory to delete not found: {directoryPath}");
                return;
            }

            _logger.LogInformation("Delete directory: " + directoryPath);

            // When recursive is false, Directory.Delete throws IOException for a directory that
            // still holds files or subdirectories. That failure comes back as
            // DELETEDIRECTORY_IO_EXCEPTION. Passing true removes the whole tree.
            Directory.Delete(directoryPath, recursive);

            _logger.LogInformation("Directory deleted successfully");
        }
        catch (ArgumentNullException ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEDIRECTORY_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEDIRECTORY_ARGUMENT_EXCEPTION, ex);
        }
        catch (CRSException)
        {
            // Keeps the DirectoryExists code intact, in the same way the matching clause in
            // DeleteFile does.
            _logger.LogWarning("Failed to delete file");
            throw;
        }
        catch (DirectoryNotFoundException ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEDIRECTORY_DIR_NOT_FOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEDIRECTORY_IO_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to delete file");
            throw CRSException.Create((int)Errors.DELETEDIRECTORY_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Get the name of the path.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public string GetFileName(string filePath)
    {
        // Only blank input is checked here. Any other string is passed to Path.GetFileName, and
        // whatever that call throws comes back under the general code.
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.GETFILENAME_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        string fileName = String.Empty;

        try
        {
            // Path.GetFileName returns the text after the last separator without touching the
            // disk. For example, "C:\data\a.txt" gives "a.txt", and "C:\data\" gives an empty
            // string.
            fileName = Path.GetFileName(filePath);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETFILENAME_GENERAL_EXCEPTION, ex);
        }

        return fileName;
    }

    /// <summary>
    /// Extract a pathname from a filepath.
    /// </summary>
    /// <param name="filepath"></param>
    /// <returns></returns>
    public string GetPathFromFilePath(string filepath)
    {
        if (String.IsNullOrWhiteSpace(filepath))
        {
            throw CRSException.Create(
                (int)Errors.GETPATHFROMFILE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filepath)));
        }

        string pathname = String.Empty;

        try
        {
            // Path.GetDirectoryName drops the last segment, so "C:\data\a.txt" gives "C:\data".
            // For a root such as "C:\" it returns null, so the String.Empty set before this call
            // is not guaranteed to survive.
            pathname = Path.GetDirectoryName(filepath);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETPATHFROMFILE_GENERAL_EXCEPTION, ex);
        }

        return pathname;
    }

    /// <summary>
    /// Copy a file.
    /// </summary>
    /// <param name="sourceFileName"></param>
    /// <param name="destinationFileName"></param>
    /// <param name="overwrite"></param>
    public void CopyFile(string sourceFileName, string destinationFileName, bool overwrite = false)
    {
        // Both names are checked before any copying starts, so a blank destination never leaves a
        // partial copy behind.
        if (String.IsNullOrWhiteSpace(sourceFileName))
        {
            throw CRSException.Create(
                (int)Errors.COPYFILE_SOURCEFILENAME_ARGUMENT_NULL, new ArgumentNullException(nameof(sourceFileName)));
        }

        if (String.IsNullOrWhiteSpace(destinationFileName))
        {
            throw CRSException.Create(
                (int)Errors.COPYFILE_DESTINATIONFILENAME_ARGUMENT_NULL, new ArgumentNullException(nameof(destinationFileName)));
        }

        try
        {
            // When overwrite is false and the destination already exists, File.Copy throws
            // IOException. The source file is never changed.
            File.Copy(sourceFileName, destinationFileName, overwrite);
        }
        catch (Exception ex)
        {
            // Every failure from File.Copy, whether a missing source, a missing directory or an
            // existing destination, gets the single code COPYFILE_GENERAL_EXCEPTION. The wrapped
            // inner exception is the only way to tell them apart.
            throw CRSException.Create((int)Errors.COPYFILE_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Write a string to a file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="stringToWrite"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    /// <exception cref="SecurityException"></exception>
    /// <exception cref="Exception"></exception>
    public void WriteStringToFile(string filePath, string stringToWrite)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.WRITESTRINGTOFILE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        // Content that is only whitespace is rejected together with null and empty strings. For
        // example, writing "\n" fails with WRITESTRINGTOFILE_STRINGTOWRITE_ARGUMENT_NULL.
        if (String.IsNullOrWhiteSpace(stringToWrite))
        {
            throw CRSException.Create(
                (int)Errors.WRITESTRINGTOFILE_STRINGTOWRITE_ARGUMENT_NULL, new ArgumentNullException(nameof(stringToWrite)));
        }

        try
        {
            // File.WriteAllText creates the file or replaces its whole content, writing UTF-8
            // without a byte order mark. It does not create missing folders; those cause a
            // DirectoryNotFoundException.
            System.IO.File.WriteAllText(filePath, stringToWrite);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_ARGUMENTNULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_ARGUMENT_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            // PathTooLongException and DirectoryNotFoundException derive from IOException, so
            // their clauses must stay above the IOException clause to keep their own codes.
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_PATHTOOLONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_DIRECTORYNOTFOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_IO_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_UNAUTHORIZEDACCESS_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_NOTSUPPORTED_EXCEPTION, ex);
        }
        catch (SecurityException ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_SECURITY_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.WRITESTRINGTOFILE_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Read a string from a file (synchronous).
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    /// <exception cref="SecurityException"></exception>
    public string ReadStringFromFile(string filePath)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            // A blank path raises the code without an inner exception, unlike the other guards in
            // this class, which wrap an ArgumentNullException.
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_FILEPATH_ARGUMENT_NULL);
        }

        // A missing file yields an empty string rather than an error, so callers cannot tell a
        // missing file from an empty one. DeserializeFromFile relies on this path.
        if (!this.FileExists(filePath))
        {
            return String.Empty;
        }

        try
        {
            // File.ReadAllText detects the encoding from a byte order mark and falls back to
            // UTF-8. If the file is deleted between the existence check and this read, the
            // not-found clauses below still return an empty string.
            return System.IO.File.ReadAllText(filePath);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_ARGUMENTNULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_ARGUMENT_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_PATHTOOLONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException)
        {
            // If the directory is not found, we will return an empty string
            // Surpress exception
            return String.Empty;
        }
        catch (FileNotFoundException)
        {
            // If the file is not found, we will return an empty string
            // Surpress exception
            return String.Empty;
        }
        catch (IOException ex)
        {
            // Reached for IO failures other than a missing file or directory, for example when
            // another process holds the file open without sharing.
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_IO_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_UNAUTHORIZEDACCESS_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_NOTSUPPORTED_EXCEPTION, ex);
        }
        catch (SecurityException ex)
        {
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_SECURITY_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.READSTRINGFROMFILE_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Read a string from a file (asynchronous).
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public async Task<string> ReadStringFromFileAsync(string filePath)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            // Unlike ReadStringFromFile, there is no existence check here, so a missing file is
            // not turned into an empty string.
            throw CRSException.Create(
                (int)Errors.READALLTEXTFROMFILEASYNC_PATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        string fileContent = String.Empty;

        try
        {
            // Awaiting a task rethrows its original exception rather than an AggregateException. A
            // FileNotFoundException or UnauthorizedAccessException from this read therefore
            // reaches the caller unwrapped, not as a CRSException.
            fileContent = await System.IO.File.ReadAllTextAsync(filePath);
        }
        catch (AggregateException ex)
        {
            throw CRSException.Create((int)Errors.READALLTEXTFROMFILEASYNC_AGGREGATE_EXCEPTION, ex);
        }

        return fileContent;
    }

    /// <summary>
    /// Create a directory.
    /// </summary>
    /// <param name="directoryPath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public DirectoryInfo CreateDirectory(string directoryPath)
    {
        if (String.IsNullOrWhiteSpace(directoryPath))
        {
            throw CRSException.Create(
                (int)Errors.CREATEDIRECTORY_DIRECTORYPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(directoryPath)));
        }

        try
        {
            // Directory.CreateDirectory creates every missing parent along the way. If the
            // directory already exists, it returns that directory's info without raising an error.
            var directoryInfo = System.IO.Directory.CreateDirectory(directoryPath);
            return directoryInfo;
        }
        catch (PathTooLongException ex)
        {
            // PathTooLongException sits above IOException because it derives from it. An
            // IOException itself arises, for example, when the path already names a file.
            throw CRSException.Create((int)Errors.CREATEDIRECTORY_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.CREATEDIRECTORY_IO_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.CREATEDIRECTORY_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.CREATEDIRECTORY_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.CREATEDIRECTORY_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Combine multiple path strings, excluding empty ones.
    /// </summary>
    /// <param name="paths"></param>
    /// <returns></returns>
    public string CombinePaths(params string[] paths)
    {
        // There is no blank check here. A null array, or a null element inside it, surfaces as
        // COMBINEPATHS_ARGUMENT_NULL_EXCEPTION through the first catch clause.
        string path = String.Empty;

        try
        {
            // Path.Combine joins segments with the separator and skips empty ones, and a rooted
            // segment discards everything before it. For example, ("C:\a", "b", "c.txt") gives
            // "C:\a\b\c.txt", while ("C:\a", "D:\b") gives "D:\b".
            path = System.IO.Path.Combine(paths);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.COMBINEPATHS_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.COMBINEPATHS_ARGUMENT_EXCEPTION, ex);
        }

        return path;
    }

    /// <summary>
    /// Combine two path strings.
    /// </summary>
    /// <param name="path1"></param>
    /// <param name="path2"></param>
    /// <returns></returns>
    public string CombinePaths(string path1, string path2)
    {
        // Packs both arguments into an array and forwards them, so two-path calls share the params
        // overload's rules and error codes.
        return CombinePaths(new string[] { path1, path2 });
    }

    /// <summary>
    /// Save a file.
    /// </summary>
    /// <param name="persistFile"></param>
    /// <param name="filePath"></param>
    /// <param name="currentWorkingFile"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public void Save(System.Runtime.InteropServices.ComTypes.IPersistFile persistFile, string filePath, bool currentWorkingFile)
    {
        if (persistFile == null)
        {
            throw CRSException.Create(
                (int)Errors.SAVE_PERSISTFILE_ARGUMENT_NULL, new ArgumentNullException(nameof(persistFile)));
        }

        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.SAVE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        try
        {
            // Calls the COM IPersistFile.Save. When currentWorkingFile is true, the object adopts
            // filePath as its current file; when it is false, the object saves a copy and keeps
            // its existing file.
            persistFile.Save(filePath, currentWorkingFile);
        }
        catch (Exception ex)
        {
            // Every failure from the COM object, including COM exceptions carrying an HRESULT, is
            // wrapped under the single code SAVE_GENERAL_SAVE_EXCEPTION.
            throw CRSException.Create((int)Errors.SAVE_GENERAL_SAVE_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Create a file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public FileStream CreateFile(string filePath)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.CREATEFILE2_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        FileStream fileStream = null;
        try
        {
            // File.Create creates the file, or truncates an existing file to zero length, and
            // opens it for reading and writing. The caller owns the returned stream and must
            // dispose it, or the file stays open.
            fileStream = System.IO.File.Create(filePath);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE2_ARGUMENT_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE2_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE2_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE2_DIRECTORYNOTFOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE2_IO_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE2_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE2_GENERAL_EXCEPTION, ex);
        }

        return fileStream;
    }

    /// <summary>
    /// Create a file with a specified buffer size.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="bufferSize"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public FileStream CreateFile(string filePath, int bufferSize)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.CREATEFILE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        FileStream fileStream = null;
        try
        {
            // A negative bufferSize makes File.Create throw ArgumentOutOfRangeException. That type
            // derives from ArgumentException, so it lands on CREATEFILE_ARGUMENT_EXCEPTION.
            // ExtractFromResource passes the resource length here.
            fileStream = System.IO.File.Create(filePath, bufferSize);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_ARGUMENT_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_DIRECTORYNOTFOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_IO_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_GENERAL_EXCEPTION, ex);
        }

        return fileStream;
    }

    /// <summary>
    /// Create a file with specified file mode and file access.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="fileMode"></param>
    /// <param name="fileAccess"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public FileStream CreateFile(string filePath, FileMode fileMode, FileAccess fileAccess)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.CREATEFILE3_PATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        FileStream fileStream = null;

        try
        {
            // The FileMode decides whether the file is created or opened. FileMode.Open on a
            // missing file throws FileNotFoundException, which reaches the IOException clause as
            // CREATEFILE3_IO_EXCEPTION. A conflicting pair such as FileMode.Append with
            // FileAccess.Read throws ArgumentException.
            fileStream = new FileStream(filePath, fileMode, fileAccess);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE3_ARGUMENT_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE3_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE3_DIRECTORYNOTFOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE3_IO_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE3_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (SecurityException ex)
        {
            // SecurityException is not an IOException, so this clause's position after the IO
            // clauses does not change which code it gets.
            throw CRSException.Create((int)Errors.CREATEFILE3_SECURITY_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.CREATEFILE3_GENERAL_EXCEPTION, ex);
        }


        return fileStream;
    }


    /// <summary>
    /// Return a list of files.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="searchPattern"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    public List<string> GetDirectoryContent(string filePath, string searchPattern)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.GETDIRECTORYCONTENT_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        if (String.IsNullOrWhiteSpace(searchPattern))
        {
            throw CRSException.Create(
                (int)Errors.GETDIRECTORYCONTENT_SEARCHPATTERN_ARGUMENT_NULL, new ArgumentNullException(nameof(searchPattern)));
        }

        List<string> files = new List<string>();

        try
        {
            // GetFileSystemEntries returns both files and subdirectories that match the pattern,
            // from the top level only. Sorting happens on the full paths, which share one folder
            // prefix, before they are cut down to bare names. For example, "*.json" over b.json
            // and a.json gives ["a.json", "b.json"].
            files = Directory.GetFileSystemEntries(filePath, searchPattern)
                .OrderBy((f) => f)
                .Select((f) => Path.GetFileName(f))
                .ToList();
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYCONTENT_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYCONTENT_ARGUMENT_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYCONTENT_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYCONTENT_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYCONTENT_DIRECTORY_NOT_FOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYCONTENT_IO_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYCONTENT_GENERAL_EXCEPTION, ex);
        }

        // On success the result is the new list built by ToList; the empty list created before the
        // try is only a placeholder.
        return files;
    }

    /// <summary>
    /// Get a FileInfo object.
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public FileInfo GetFileInfo(string fileName)
    {
        if (String.IsNullOrWhiteSpace(fileName))
            throw CRSException.Create((int)Errors.GETFILEINFO_FILENAME_ARGUMENT_NULL, new ArgumentNullException(nameof(fileName)));

        FileInfo fileInfo = null;

        try
        {
            // The FileInfo constructor does not touch the disk and succeeds for files that do not
            // exist. Callers must check Exists or handle errors on first access to Length and
            // similar properties.
            fileInfo = new FileInfo(fileName);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.GETFILEINFO_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.GETFILEINFO_ARGUMENT_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.GETFILEINFO_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.GETFILEINFO_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.GETFILEINFO_DIRECTORY_NOT_FOUND_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.GETFILEINFO_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETFILEINFO_GENERAL_EXCEPTION, ex);
        }

        return fileInfo;
    }

    /// <summary>
    /// Get a directory name.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    public string GetDirectoryName(string filePath)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.GETDIRECTORYNAME_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        string directoryName = String.Empty;

        try
        {
            // Does the same work as GetPathFromFilePath but reports under GETDIRECTORYNAME_ codes
            // and catches argument and path-length errors separately. A root path such as "C:\"
            // gives null.
            directoryName = Path.GetDirectoryName(filePath);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYNAME_ARGUMENT_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYNAME_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETDIRECTORYNAME_GENERAL_EXCEPTION, ex);
        }

        return directoryName;
    }

    /// <summary>
    /// Get the full path of the specified path.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    public string GetFullPath(string filePath)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.GETFULLPATH_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        string fullPath = String.Empty;

        try
        {
            // A relative path is resolved against the process's current directory, and "." and
            // ".." segments are collapsed. For example, "data\..\a.txt" with current directory
            // "C:\app" gives "C:\app\a.txt". The file does not need to exist.
            fullPath = Path.GetFullPath(filePath);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.GETFULLPATH_ARGUMENT_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.GETFULLPATH_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.GETFULLPATH_GENERAL_EXCEPTION, ex);
        }

        return fullPath;
    }

    /// <summary>
    /// Open a text file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="FileNotFoundException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public StreamReader OpenTextFile(string filePath)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.OPENTEXTFILE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        StreamReader streamReader = null;

        try
        {
            // File.OpenText opens an existing file for reading as UTF-8. The caller owns the
            // returned reader and must dispose it to release the file.
            streamReader = File.OpenText(filePath);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.OPENTEXTFILE_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.OPENTEXTFILE_ARGUMENT_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.OPENTEXTFILE_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.OPENTEXTFILE_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.OPENTEXTFILE_DIR_NOT_FOUND_EXCEPTION, ex);
        }
        catch (FileNotFoundException ex)
        {
            // FileNotFoundException is an IOException. There is no IOException clause here, so
            // other IO failures, such as a sharing violation, go to
            // OPENTEXTFILE_GENERAL_EXCEPTION.
            throw CRSException.Create((int)Errors.OPENTEXTFILE_FILE_NOT_FOUND_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.OPENTEXTFILE_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.OPENTEXTFILE_GENERAL_EXCEPTION, ex);
        }


        return streamReader;
    }

    /// <summary>
    /// Create a text file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public StreamWriter CreateTextFile(string filePath)
    {
        if (String.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create(
                (int)Errors.CREATETEXTFILE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        StreamWriter streamWriter = null;

        try
        {
            // File.CreateText creates or overwrites the file and returns a UTF-8 writer owned by
            // the caller. Text reaches the disk only when the writer is flushed or disposed.
            streamWriter = File.CreateText(filePath);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.CREATETEXTFILE_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.CREATETEXTFILE_ARGUMENT_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.CREATETEXTFILE_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.CREATETEXTFILE_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.CREATETEXTFILE_DIR_NOT_FOUND_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.CREATETEXTFILE_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            // With no IOException clause, IO failures other than a missing directory or an
            // over-long path are reported under this general code.
            throw CRSException.Create((int)Errors.CREATETEXTFILE_GENERAL_EXCEPTION, ex);
        }

        return streamWriter;
    }

    /// <summary>
    /// Extract a ressource from an assembly.
    /// </summary>
    /// <param name="assembly"></param>
    /// <param name="resourcePath"></param>
    /// <param name="outputPath"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="BadImageFormatException"></exception>
    /// <exception cref="CRSException"></exception>
    /// <exception cref="FileLoadException"></exception>
    /// <exception cref="FileNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="NotImplementedException"></exception>
    /// <exception cref="ObjectDisposedException"></exception>
    /// <exception cref="Exception"></exception>
    public void ExtractFromResource(Assembly assembly, string resourcePath, string outputPath)
    {
        if (assembly == null)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_ASSEMBLY_ARGUMENT_NULL, new ArgumentNullException(nameof(assembly)));
        }

        if (string.IsNullOrWhiteSpace(resourcePath))
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_RESOURCEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(resourcePath)));
        }

        if (string.IsNullOrWhiteSpace(outputPath))
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_OUTPUTPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(outputPath)));
        }

        try
        {
            // The name must be the full manifest resource name. An unknown name makes
            // GetManifestResourceStream return null, so the Length read on the next line throws a
            // NullReferenceException, which lands in the general catch.
            using var stream = assembly.GetManifestResourceStream(resourcePath);
            // The output opens through the buffer-size CreateFile overload, which overwrites any
            // existing file. A failure there arrives as a CRSException with a CREATEFILE_ code and
            // is rethrown as is by the CRSException clause.
            using var outputStream = this.CreateFile(outputPath, (int)stream.Length);
            // The whole resource is copied through one array sized to the stream length. For
            // example, a 4096-byte resource gives a 4096-byte buffer, which is then written in a
            // single call.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);

            outputStream.Write(buffer, 0, buffer.Length);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_ARGUMENT_EXCEPTION, ex);
        }
        catch (BadImageFormatException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_BAD_IMAGE_EXCEPTION, ex);
        }
        catch (CRSException)
        {
            // Keeps the CREATEFILE_ code from the output stream instead of wrapping it under an
            // EXTRACTFROMRESOURCE_ code.
            throw;
        }
        catch (FileLoadException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_FILE_LOAD_EXCEPTION, ex);
        }
        catch (FileNotFoundException ex)
        {
            // FileLoadException and FileNotFoundException derive from IOException, so they must
            // stay above the IOException clause to keep their own codes.
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_FILE_NOT_FOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_IO_EXCEPTION, ex);
        }
        catch (NotImplementedException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_NOT_IMPLEMENTED_EXCEPTION, ex);
        }
        catch (ObjectDisposedException ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_OBJECT_DISPOSED_EXCEPTION, ex);
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.EXTRACTFROMRESOURCE_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Serializes an object to JSON data as a text file.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filePath"></param>
    /// <param name="obj"></param>
    /// <param name="jsonSerializerSettings"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="Exception"></exception>
    public void SerializeToFile<T>(string filePath, T obj, JsonSerializerSettings jsonSerializerSettings = null)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create((int)Errors.SERIALIZETOFILE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }

        // For a value type T, obj is never null, so this guard only applies to reference and
        // nullable types.
        if (obj == null)
        {
            throw CRSException.Create((int)Errors.SERIALIZETOFILE_OBJ_ARGUMENT_NULL, new ArgumentNullException(nameof(obj)));
        }

        try
        {
            // The target is created or truncated through CreateTextFile before serializing starts.
            // If SerializeObject then throws, an empty file remains at filePath. The using block
            // flushes the writer and closes the file.
            using (StreamWriter outputFile = this.CreateTextFile(filePath))
            {
                // Output is indented JSON. A null jsonSerializerSettings makes Json.NET use its
                // default settings.
                string json = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, jsonSerializerSettings);
                outputFile.Write(json);
            }
        }
        catch (CRSException)
        {
            // Lets a CREATETEXTFILE_ code from opening the file pass through unchanged instead of
            // being rewrapped as SERIALIZETOFILE_GENERAL_EXCEPTION.
            throw;
        }
        catch (Exception ex)
        {
            throw CRSException.Create((int)Errors.SERIALIZETOFILE_GENERAL_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Deserializes a text file with JSON data to an object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filePath"></param>
    /// <param name="jsonSerializerSettings"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="CRSException"></exception>
    /// <exception cref="Exception"></exception>
    public T DeserializeFromFile<T>(string filePath, JsonSerializerSettings jsonSerializerSettings = null)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw CRSException.Create((int)Errors.DESERIALIZEFROMFILE_FILEPATH_ARGUMENT_NULL, new ArgumentNullException(nameof(filePath)));
        }
        if (jsonSerializerSettings == null)
        {
            // A fresh settings object is created only when none is passed in. When the caller does
            // pass one, the next line writes into the caller's own instance, and that change stays
            // on the object after the call.
            jsonSerializerSettings = new JsonSerializerSettings();
        }
        // Lets Json.NET construct types whose parameterless constructor is private or protected,
        // so model classes do not need a public one.
        jsonSerializerSettings.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;

        // A missing file reaches the deserializer as an empty string, through ReadStringFromFile,
        // rather than as a file error. Parse errors are not caught here, so they reach the caller
        // as Json.NET exceptions rather than CRSException.
        return JsonConvert.DeserializeObject<T>(this.ReadStringFromFile(filePath), jsonSerializerSettings);
    }

    /// <summary>
    /// Gets all bytes from a specified buffer
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="PathTooLongException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="FileNotFoundException"></exception>
    /// <exception cref="IOException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    /// <exception cref="SecurityException"></exception>
    public byte[] ReadAllBytes(string path)
    {
        if (String.IsNullOrWhiteSpace(path))
        {
            throw CRSException.Create(
                (int)Errors.READALLBYTES_PATH_ARGUMENT_NULL, new ArgumentNullException(nameof(path)));
        }
        try
        {
            // The whole file is loaded into one array, so memory use grows with file size. The
            // catch clauses below cover the listed types only; any other exception propagates
            // unwrapped because there is no general clause.
            return System.IO.File.ReadAllBytes(path);
        }
        catch (ArgumentNullException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_ARGUMENT_NULL_EXCEPTION, ex);
        }
        catch (ArgumentException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_ARGUMENT_EXCEPTION, ex);
        }
        catch (PathTooLongException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_PATH_TOO_LONG_EXCEPTION, ex);
        }
        catch (DirectoryNotFoundException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_DIRECTORY_NOT_FOUND_EXCEPTION, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_UNAUTHORIZED_ACCESS_EXCEPTION, ex);
        }
        catch (FileNotFoundException ex)
        {
            // FileNotFoundException and DirectoryNotFoundException sit above IOException, their
            // base type, so each keeps its own code.
            throw CRSException.Create((int)Errors.READALLBYTES_FILE_NOT_FOUND_EXCEPTION, ex);
        }
        catch (IOException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_IO_EXCEPTION, ex);
        }
        catch (NotSupportedException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_NOT_SUPPORTED_EXCEPTION, ex);
        }
        catch (SecurityException ex)
        {
            throw CRSException.Create((int)Errors.READALLBYTES_SECURITY_EXCEPTION, ex);
        }
    }

    /// <summary>
    /// Returns the 16-byte MD5 digest of the file's content. It does not throw: any failure,
    /// including a null or missing path, is logged as an error and yields an empty array. Callers
    /// can tell success apart by a length of 16 versus 0.
    /// </summary>
    public byte[] GetMD5Checksum(string filePath)
    {
        try
        {
            using (var md5 = MD5.Create())
            {
                // The file is opened read-only and streamed through the hash, so the whole file is
                // never held in memory. Both using blocks release the file and the hash object on
                // every path, including the catch.
                using (var stream = System.IO.File.OpenRead(filePath))
                {
                    return md5.ComputeHash(stream);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Failed to retrieve MD5-hash for {filePath}, returning empty result");
            return [];
        }
    }

    /// <summary>
    /// Creates or truncates the file through CreateFile and then writes the content. There is no
    /// catch here, so CreateFile's CRSException codes and any write errors reach the caller
    /// directly.
    /// </summary>
    public async Task UnsafeWriteToFileAsync(string filePath, string content)
    {
        using var fs = CreateFile(filePath);
        // Encoding.UTF8.GetBytes emits no byte order mark. Characters outside ASCII take several
        // bytes; for example, "hé" becomes three bytes. A null content makes GetBytes throw
        // ArgumentNullException.
        byte[] data = Encoding.UTF8.GetBytes(content);
        await fs.WriteAsync(data, 0, data.Length);
        // FlushAsync pushes buffered bytes to the file asynchronously before the using declaration
        // disposes the stream at method exit.
        await fs.FlushAsync();
    }
}
