/*
 * Fluent builder contract for account requests: each setter returns the builder for chaining, and
 * Build produces the OnlineEditionRequest used for authentication. The license code can be read
 * but not set.
 */
namespace com.fennozo.NorreNex.Models.Builders
{
    public interface IAccountInfoRequestBuilder
    {
        string GetLicenseCode();

        string GetIdentificationCode();

        IAccountInfoRequestBuilder SetIdentificationCode(string id);

        string GetPassword();

        IAccountInfoRequestBuilder SetPassword(string password);

        string GetSessionID();
        IAccountInfoRequestBuilder SetSessionID(string id);

        string GetIPAddress();
        IAccountInfoRequestBuilder SetIPAddress(string address);


        bool GetForAPI();
        IAccountInfoRequestBuilder SetForAPI(bool forAPI);

        OnlineEditionRequest Build();

    }
}
