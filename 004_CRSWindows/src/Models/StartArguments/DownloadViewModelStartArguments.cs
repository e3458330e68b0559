/*
 * Two implementations of the download view model start arguments: a shared null object that always
 * reports that no update check ran at startup, and a settable class.
 */
namespace com.fennozo.CRS.Windows.Models.StartArguments
{
  public class NullDownloadViewModelStartArguments : IDownloadViewModelStartArguments
  {
    static NullDownloadViewModelStartArguments _instance;
    private NullDownloadViewModelStartArguments()
    {
    }

    /// <summary>
    /// Created on first access and returned on every later access.
    /// </summary>
    public static NullDownloadViewModelStartArguments Instance
    {
      get
      {
        if (_instance is null)
        {
          _instance = new NullDownloadViewModelStartArguments();
        }

        return _instance;
      }
    }

    /// <summary>
    /// Fixed at false, so consumers treat the null object as "no startup update check".
    /// </summary>
    public bool CheckedForUpdatesOnStartup { get => false; }
  }

  public class DownloadViewModelStartArguments : IDownloadViewModelStartArguments
  {

    public bool CheckedForUpdatesOnStartup { get; set; }
  }

}
