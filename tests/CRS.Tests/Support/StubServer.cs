namespace CRS.Tests.Support;

/// <summary>Addresses of the stand-in server (stubs/CrsServices): CRS_STUB_URL, default http://127.0.0.1:5080.</summary>
public static class StubServer
{
    /// <summary>
    /// TrimEnd stops a trailing slash in CRS_STUB_URL from doubling before the prefix.
    /// </summary>
    public static string Url(string prefix)
        => $"{(Environment.GetEnvironmentVariable("CRS_STUB_URL") ?? "http://127.0.0.1:5080").TrimEnd('/')}/{prefix}";
}
