/*
 * Request model for the app store account call; it sets the XML root element to AppStoreRequest
 * and keeps the user name and password as given.
 */
namespace com.fennozo.NorreNex.Models
{
    public class AppStoreAccountInfo : ExtranetServiceRequest
    {
        public AppStoreAccountInfo(string userName, string password)
        {
            Root = "AppStoreRequest";
            Username = userName;
            Password = password;
        }

        public string Username { get; private set; }
        public string Password { get; private set; }
    }
}
