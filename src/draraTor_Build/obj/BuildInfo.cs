/*
 * Holds constant name, author, company, version and download-link strings describing this mod
 * build.
 */
namespace draraTor;

public static class BuildInfo
{
    public const string Name = "draraTor";
    public const string Author = "Unknown";
    public const string Company = null;
    public const string Version = "1.0.0";
    public const string DownloadLink = null;
}
