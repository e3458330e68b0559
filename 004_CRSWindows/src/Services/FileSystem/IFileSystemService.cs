using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
namespace com.fennozo.CRS.Windows.Services.FileSystem;

/// <summary>
/// CRS file system service
/// </summary>
public interface IFileSystemService
{
    char DirectorySeparatorChar { get; }

    bool FileExists(string filePath);

    bool DirectoryExists(string directoryPath);

    void DeleteFile(string filePath);

    void DeleteDirectory(string directoryPath, bool recursive = false);

    string GetFileName(string filePath);

    void CopyFile(string sourceFileName, string destinationFileName, bool overwrite = false);

    void WriteStringToFile(string filePath, string stringToWrite);

    string ReadStringFromFile(string filePath);

    Task<string> ReadStringFromFileAsync(string filePath);

    DirectoryInfo CreateDirectory(string directoryPath);

    string CombinePaths(params string[] paths);

    /// <summary>
    /// The caller owns the returned FileStream and must dispose it.
    /// </summary>
    FileStream CreateFile(string filePath, FileMode fileMode, FileAccess fileAccess);

    List<string> GetDirectoryContent(string filePath, string searchPattern);

    FileInfo GetFileInfo(string fileName);

    string GetDirectoryName(string filePath);

    string GetFullPath(string filePath);

    /// <summary>
    /// The caller owns the returned StreamReader and must dispose it.
    /// </summary>
    StreamReader OpenTextFile(string filePath);

    void ExtractFromResource(Assembly assembly, string resourcePath, string outputPath);

    void SerializeToFile<T>(string filePath, T obj, JsonSerializerSettings jsonSerializerSettings = null);

    T DeserializeFromFile<T>(string filePath, JsonSerializerSettings jsonSerializerSettings = null);

    byte[] ReadAllBytes(string path);

    /// <summary>
    /// Returns the raw 16-byte MD5 hash, not a hex string.
    /// </summary>
    byte[] GetMD5Checksum(string filePath);

    Task UnsafeWriteToFileAsync(string filePath, string content);
}
