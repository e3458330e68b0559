/*
 * Account-info request copied from a builder. The constructor calls each getter once, so the
 * license code is computed here, and later changes to the builder do not reach this object.
 */
using com.fennozo.NorreNex.Models.Builders;

namespace com.fennozo.NorreNex.Models
{

    public class OnlineEditionAccountInfo : OnlineEditionRequest
    {
        public string LicenseCode { get; set; }
        public string Password { get; set; }
        public string SessionID { get; set; }
        public string IPAddress { get; set; }
        public bool ForAPI { get; set; }

        public OnlineEditionAccountInfo(IAccountInfoRequestBuilder builder)
        {
            this.LicenseCode = builder.GetLicenseCode();
            this.Password = builder.GetPassword();
            this.SessionID = builder.GetSessionID();
            this.IPAddress = builder.GetIPAddress();
            this.ForAPI = builder.GetForAPI();
        }
    }
}
