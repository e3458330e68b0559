/*
 * Backs the page that shows the result of an offline licence removal. SetResultMessage has to run
 * before the view fires LoadingCommand, because Initialize reads _resultMessage. For a site
 * licence, Initialize shows the computer name from device info. For a single seat, it shows the
 * removal code read from removalcode.txt under the root path. Device ID and removal code are split
 * into five fixed-width groups for display, and UnLoadingCommand clears both layout flags.
 */
namespace com.fennozo.CRS.Windows.ViewModels.ActivationViewModels
{
  using System;
  using System.Text.RegularExpressions;
  using com.fennozo.CRS.Windows.HelperFunctions;
  using com.fennozo.CRS.Windows.Models;
  using com.fennozo.CRS.Windows.Models.Messages.ResetResultMessage;
  using com.fennozo.CRS.Windows.Services;
  using com.fennozo.CRS.Windows.Services.FileSystem;
  using com.fennozo.CRSSubscription;
  using GalaSoft.MvvmLight;
  using GalaSoft.MvvmLight.Command;
  using Microsoft.Extensions.Logging;

  // Shows the result of an offline licence removal: the device ID and computer
  // name for a site licence, the removal code for a single seat.
  public class UnsubscribeViewModel : ViewModelBase
  {
    /// <summary>
    /// Found under the device root path. Both the single-seat load and the copy command read it
    /// again each time.
    /// </summary>
    private const string RemovalCodeFileName = "removalcode.txt";

    private readonly ILogger _logger;
    private readonly IDeviceHelperFunctions _deviceHelperFunctions;
    private readonly IDeviceInfo _deviceInfoService;
    private readonly IClipboardBusinessService _clipboardBusinessService;
    private readonly IFileSystemService _fileSystemService;
    private readonly ICRSMediatorService _crsMediatorService;
    /// <summary>
    /// SetResultMessage assigns this directly, without the change notification the ResultMessage
    /// setter raises.
    /// </summary>
    private IResetResultMessage _resultMessage;
    private string _header;
    private string _removalCode;
    private bool _isOfflineSiteReset;
    private bool _isOfflineSingleSeatReset;
    private string _computerName = string.Empty;

    public UnsubscribeViewModel(
      ILogger<UnsubscribeViewModel> logger,
      IDeviceHelperFunctions deviceHelperFunctions,
      IDeviceInfo deviceInfoService,
      IClipboardBusinessService clipboardBusinessService,
      IFileSystemService fileSystemService,
      ICRSMediatorService crsMediatorService)
    {
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _deviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
      _deviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));
      _clipboardBusinessService = clipboardBusinessService ?? throw new ArgumentNullException(nameof(clipboardBusinessService));
      _fileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
      _crsMediatorService = crsMediatorService ?? throw new ArgumentNullException(nameof(crsMediatorService));

      ContinueCommand = new RelayCommand(NavigateToMainMenu);
      CopyRenewalToClipboardCommand = new RelayCommand(CopyRenewalCodeToClipboard);
      // Copies whatever string the view passes as the command parameter.
      CopyToClipBoardCommand = new RelayCommand<string>(_clipboardBusinessService.Copy);
      LoadingCommand = new RelayCommand(Initialize);
      // Clearing both flags means the next load starts with neither layout shown.
      UnLoadingCommand = new RelayCommand(() =>
      {
        IsOfflineSiteReset = false;
        IsOfflineSingleSeatReset = false;
      });
    }

    public IResetResultMessage ResultMessage
    {
      get { return _resultMessage; }
      set { Set(ref _resultMessage, value); }
    }

    public string Header
    {
      get { return _header; }
      set { Set(ref _header, value); }
    }

    /// <summary>
    /// The ID must be 29 characters. Groups of five start at 0, 6, 12, 18 and 24, so the characters
    /// at 5, 11, 17 and 23 are skipped. These raise no change notification of their own.
    /// </summary>
    public string DeviceIdPart1 => GetCharactersDeviceId(_resultMessage.DeviceID, 0);

    public string DeviceIdPart2 => GetCharactersDeviceId(_resultMessage.DeviceID, 6);

    public string DeviceIdPart3 => GetCharactersDeviceId(_resultMessage.DeviceID, 12);

    public string DeviceIdPart4 => GetCharactersDeviceId(_resultMessage.DeviceID, 18);

    public string DeviceIdPart5 => GetCharactersDeviceId(_resultMessage.DeviceID, 24);

    public string ComputerName
    {
      get { return _computerName; }
      private set { Set(ref _computerName, value); }
    }

    public string RemovalCode
    {
      get { return _removalCode; }
      set
      {
        // The part properties are derived from RemovalCode, so they are notified together with it,
        // and only on a real change.
        if(value != _removalCode)
        {
          _removalCode = value;
          RaisePropertyChanged(nameof(RemovalCode));
          RaisePropertyChanged(nameof(RemovalCodePart1));
          RaisePropertyChanged(nameof(RemovalCodePart2));
          RaisePropertyChanged(nameof(RemovalCodePart3));
          RaisePropertyChanged(nameof(RemovalCodePart4));
          RaisePropertyChanged(nameof(RemovalCodePart5));
        }
      }
    }

    /// <summary>
    /// For a 25-character code the groups start at 0, 5, 10, 15 and 20. Any other length leaves
    /// every part empty.
    /// </summary>
    public string RemovalCodePart1 => GetCharactersRemovalCode(RemovalCode, 0);

    public string RemovalCodePart2 => GetCharactersRemovalCode(RemovalCode, 5);

    public string RemovalCodePart3 => GetCharactersRemovalCode(RemovalCode, 10);

    public string RemovalCodePart4 => GetCharactersRemovalCode(RemovalCode, 15);

    public string RemovalCodePart5 => GetCharactersRemovalCode(RemovalCode, 20);

    public string SupportContactInfo => ContactInfoModel.SupportContactInfo;

    public bool IsOfflineSiteReset
    {
      get { return _isOfflineSiteReset; }
      set { Set(ref _isOfflineSiteReset, value); }
    }

    public bool IsOfflineSingleSeatReset
    {
      get { return _isOfflineSingleSeatReset; }
      set { Set(ref _isOfflineSingleSeatReset, value); }
    }

    public RelayCommand ContinueCommand { get; }

    public RelayCommand CopyRenewalToClipboardCommand { get; }

    public RelayCommand LoadingCommand { get; }

    public RelayCommand UnLoadingCommand { get; }

    public RelayCommand<string> CopyToClipBoardCommand { get; }

    public void SetResultMessage(object resultMessage)
    {
      if(resultMessage != null)
      {
        // An object that is not an IResetResultMessage makes this cast throw InvalidCastException.
        _resultMessage = (IResetResultMessage)resultMessage;
        return;
      }
      // A null argument is replaced by NullResetResultMessage.Instance, so _resultMessage is set
      // either way.
      _resultMessage = NullResetResultMessage.Instance;
    }

    private void Initialize()
    {
      // Any other licence type leaves both flags false and the header unset.
      if(_resultMessage.LicenseType == LicenseType.SITE)
      {
        SetSiteProperties();
        return;
      }
      if(_resultMessage.LicenseType == LicenseType.SINGLESEAT)
      {
        SetSingleSeatProperties();
      }
    }

    private void SetSiteProperties()
    {
      DeviceProperties deviceProperties = _deviceInfoService.GetDeviceInfo();
      Header = _resultMessage.Message.ToUpper();
      IsOfflineSiteReset = true;
      // A null device name is shown as an empty string.
      ComputerName = deviceProperties.DeviceName ?? string.Empty;
    }

    private void SetSingleSeatProperties()
    {
      string removalCode = ReadRemovalCodeFromFile();
      Header = _resultMessage.Message.ToUpper();
      IsOfflineSingleSeatReset = true;
      // A missing or rejected file leaves any earlier RemovalCode as it was.
      if(!string.IsNullOrWhiteSpace(removalCode))
      {
        RemovalCode = removalCode;
      }
    }

    private string GetCharactersRemovalCode(string input, int start)
    {
      if(!string.IsNullOrWhiteSpace(input) && input.Length == 25)
      {
        return input.Substring(start, 5);
      }
      return string.Empty;
    }

    private string GetCharactersDeviceId(string input, int start)
    {
      if(!string.IsNullOrWhiteSpace(input) && input.Length == 29)
      {
        return input.Substring(start, 5);
      }
      return string.Empty;
    }

    private void CopyRenewalCodeToClipboard()
    {
      // The file is read again here rather than taken from RemovalCode. Nothing is copied when the
      // file is missing or rejected.
      string removalCode = ReadRemovalCodeFromFile();
      if(!string.IsNullOrWhiteSpace(removalCode))
      {
        _clipboardBusinessService.Copy(removalCode);
      }
    }

    private string ReadRemovalCodeFromFile()
    {
      string path = _fileSystemService.CombinePaths(_deviceHelperFunctions.RootPath, RemovalCodeFileName);
      if(_fileSystemService.FileExists(path))
      {
        string content = _fileSystemService.ReadStringFromFile(path);
        // Content of 25 digits passes. Letters, leading spaces or other lengths give an empty
        // string.
        if(Regex.Match(content, "^[0-9]{25}$").Success)
        {
          return content;
        }
      }
      return string.Empty;
    }

    private void NavigateToMainMenu()
    {
      // The mediator is sent this message name with no payload.
      _crsMediatorService.Notify("GoToMainMenu", null);
    }
  }
}
