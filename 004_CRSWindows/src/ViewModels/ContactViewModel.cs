/*
 * Backs the contact page. Loading fills in fixed company details and a logo height, and tapping
 * the e-mail or web address opens it through the shell. Each string property raises
 * PropertyChanged only when its value actually changes. The view binds to these properties and to
 * the three commands set up in the constructor.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.ViewModels;

public class ContactViewModel : ViewModelBase
{
    private double _logoImageHeight;
    private readonly ILogger _logger;

    /// <summary>
    /// Every string property below follows this pattern. An equal value returns early, so assigning
    /// the same text twice raises no notification. A different value is stored and announced under
    /// a literal name, so renaming a property means changing that string too.
    /// </summary>
    public string ContactInfoCompanyName
    {
        get => _contactInfoCompanyName;
        set
        {
            if (value == _contactInfoCompanyName)
            {
                return;
            }

            _contactInfoCompanyName = value;
            RaisePropertyChanged("ContactInfoCompanyName");
        }
    }

    public string ContactInfoStreet
    {
        get => _contactInfoStreet;
        set
        {
            if (value == _contactInfoStreet)
            {
                return;
            }

            _contactInfoStreet = value;
            RaisePropertyChanged("ContactInfoStreet");
        }
    }

    public string ContactInfoZipCodeCity
    {
        get => _contactInfoZipCodeCity;
        set
        {
            if (value == _contactInfoZipCodeCity)
            {
                return;
            }

            _contactInfoZipCodeCity = value;
            RaisePropertyChanged("ContactInfoZipCodeCity");
        }
    }

    public string ContactInfoPhone
    {
        get => _contactInfoPhone;
        set
        {
            if (value == _contactInfoPhone)
            {
                return;
            }

            _contactInfoPhone = value;
            RaisePropertyChanged("ContactInfoPhone");
        }
    }

    public string ContactInfoFax
    {
        get => _contactInfoFax;
        set
        {
            if (value == _contactInfoFax)
            {
                return;
            }

            _contactInfoFax = value;
            RaisePropertyChanged("ContactInfoFax");
        }
    }

    public string ContactInfoOfficeHours
    {
        get => _contactInfoOfficeHours;
        set
        {
            if (value == _contactInfoOfficeHours)
            {
                return;
            }

            _contactInfoOfficeHours = value;
            RaisePropertyChanged("ContactInfoOfficeHours");
        }
    }

    public string ContactInfoEmail
    {
        get => _contactInfoEmail;
        set
        {
            if (value == _contactInfoEmail)
            {
                return;
            }

            _contactInfoEmail = value;
            RaisePropertyChanged("ContactInfoEmail");
        }
    }

    public string ContactInfoURL
    {
        get => _contactInfoURL;
        set
        {
            if (value == _contactInfoURL)
            {
                return;
            }

            _contactInfoURL = value;
            RaisePropertyChanged("ContactInfoURL");
        }
    }

    public string ContactInfoCountry
    {
        get => _contactInfoCountry;
        set
        {
            if (value == _contactInfoCountry)
            {
                return;
            }

            _contactInfoCountry = value;
            RaisePropertyChanged("ContactInfoCountry");
        }
    }

    public string LogoSourceString
    {
        get => _logoSourceString;
        set
        {
            if (value == _logoSourceString)
            {
                return;
            }

            _logoSourceString = value;
            RaisePropertyChanged("LogoSourceString");
        }
    }

    public string CrsEdition
    {
        get => _crsEdition;
        set
        {
            if (value == _crsEdition)
            {
                return;
            }

            _crsEdition = value;
            RaisePropertyChanged("CrsEdition");
        }
    }

    public string DatabaseDescription
    {
        get => _databaseDescription;
        set
        {
            if (value == _databaseDescription)
            {
                return;
            }

            _databaseDescription = value;
            RaisePropertyChanged("DatabaseDescription");
        }
    }

    /// <summary>
    /// Uses MVVM Light's Set, which does the same equality check and notification in one call.
    /// </summary>
    public double LogoImageHeight
    {
        get => _logoImageHeight;
        set => Set(ref _logoImageHeight, value);
    }

    public RelayCommand LoadingCommand { get; private set; }
    public RelayCommand<string> UrlTappedCommand { get; private set; }
    public RelayCommand<string> EmailTappedCommand { get; private set; }
    private string _contactInfoCompanyName = string.Empty;
    private string _contactInfoStreet = string.Empty;
    private string _contactInfoZipCodeCity = string.Empty;
    private string _contactInfoPhone = string.Empty;
    private string _contactInfoFax = string.Empty;
    private string _contactInfoOfficeHours = string.Empty;
    private string _contactInfoEmail = string.Empty;
    private string _contactInfoURL = string.Empty;
    private string _contactInfoCountry = string.Empty;
    private string _contactInfoAddressCity = string.Empty;
    private string _crsEdition = string.Empty;
    private string _databaseDescription = string.Empty;
    /// <summary>
    /// The logo starts from a shared constant, and OnLoad leaves it unchanged.
    /// </summary>
    private string _logoSourceString = Constants.LOGOIMAGESOURCE_OEM;

    public ContactViewModel(ILogger<ContactViewModel> logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        // The commands only forward to the private handlers; the string argument comes from the
        // command parameter in the view.
        LoadingCommand = new RelayCommand(() => { OnLoad(); });
        UrlTappedCommand = new RelayCommand<string>((arg) => { OnUrlTapped(arg); });
        EmailTappedCommand = new RelayCommand<string>((arg) => { OnEmailTapped(arg); });
    }

    /// <summary>
    /// Runs each time the view loads. All values are fixed literals or resource strings, so loads
    /// after the first raise no further change notifications.
    /// </summary>
    private void OnLoad()
    {
        ContactInfoCompanyName = "Example Company";
        ContactInfoStreet = "";
        ContactInfoZipCodeCity = "";
        ContactInfoCountry = "";
        // CONTACT_INFO_TELEPHONE is used as a composite format string, with the number passed as
        // argument {0}.
        ContactInfoPhone = string.Format(Resource.CONTACT_INFO_TELEPHONE, "+00 (0)00-0000000");
        ContactInfoEmail = "support@company.example";
        ContactInfoURL = "www.company.example";
        ContactInfoOfficeHours = string.IsNullOrWhiteSpace("") ? string.Empty : " (" + Resource.CONTACT_SOLMEVEL_TIMEZONE + ")";

        LogoImageHeight = 100d;
    }

    /// <summary>
    /// Puts mailto: in front of the tapped address so the shell hands it to the default mail
    /// client.
    /// </summary>
    private void OnEmailTapped(string email)
    {
        OpenBrowser("mailto:" + email);
    }

    private void OnUrlTapped(string url)
    {
        OpenBrowser("http://" + url);
    }

    /// <summary>
    /// First tries Process.Start with the URL alone. Where that throws, as on .NET Core, where
    /// UseShellExecute defaults to false, it retries through the shell so the registered handler
    /// opens the URL. An exception from the retry goes up to the caller.
    /// </summary>
    public static void OpenBrowser(string url)
    {
        try
        {
            System.Diagnostics.Process.Start(url);
        }
        catch //hack because of this: https://github.com/dotnet/corefx/issues/10361
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
