/*
 * Fluent builder contract for password change requests holding the current, new and confirm
 * passwords. Its Build result feeds ChangePasswordAsync, and the license code can only be read.
 */
namespace com.fennozo.NorreNex.Models.Builders
{
    public interface IChangePasswordInfoRequestBuilder
    {
        string GetLicenseCode();

        string GetIdentificationCode();

        IChangePasswordInfoRequestBuilder SetIdentificationCode(string id);

        string GetCurrentPassword();

        IChangePasswordInfoRequestBuilder SetCurrentPassword(string password);

        string GetNewPassword();
        IChangePasswordInfoRequestBuilder SetNewPassword(string password);

        string GetConfirmPassword();

        IChangePasswordInfoRequestBuilder SetConfirmPassword(string password);

        OnlineEditionRequest Build();

    }
}
