/*
 * Holds one subscription and the date rules around it, reading and writing through the injected
 * reader and writer. Load fills this object from the store. SetLicenseStatus and UpdateDaysLeft
 * then check EndDate against the current clock and persist through Save. Validity is ACTIVE before
 * EndDate, GRACE for 30 days after it, and EXPIRED after that.
 */
namespace com.fennozo.CRSSubscription;
using com.fennozo.CRSGlobals.Constants.Enums;
using System.Threading.Tasks;

public abstract class SubscriptionInfo
{
    /// <summary>
    /// Set only by the two-argument constructor. The parameterless constructor leaves both null,
    /// and every method that loads, saves, removes or checks the store needs them.
    /// </summary>
    internal ISubscriptionInfoReader Reader { get; private set; }
    internal ISubscriptionInfoWriter Writer { get; private set; }
    public AppMode AppMode { get; set; }
    public LicenseType LicenseType { get; set; }
    public LicenseValidity LicenseValidity { get; set; }
    public CRSBuildType BuildType { get; set; }
    public string LicenseCode { get; set; } = string.Empty;
    public CRSProduct Product { get; set; } = CRSProduct.CRS_PRODUCTID_UKNOWN;
    public string ActivationCode { get; set; } = string.Empty;
    public bool HasPreConfig { get; set; }
    public DateTime EndDate { get; set; }
    public DateTime ActivationDate { get; set; }
    public int RenewalCount { get; set; }
    public String DeviceID { get; set; } = string.Empty;
    public string RemovalCode { get; set; } = string.Empty;
    /// <summary>
    /// Computed on each read from the current time rather than from ActivationDate, which only has
    /// to be set. Whole days are truncated and negative values become 0. For example, 10 days 6
    /// hours before EndDate gives 10.
    /// </summary>
    public long DaysLeft
    {
        get
        {
            DateTime activationDate = DateTime.Now;
            long daysLeft = 0;
            if (EndDate != DateTime.MinValue)
            {
                if (ActivationDate != DateTime.MinValue)
                {
                    daysLeft = EndDate.Subtract(activationDate).Days > 0 ? EndDate.Subtract(activationDate).Days : 0;
                }
            }
            return daysLeft;
        }
    }
    public string CompanyName { get; set; } = string.Empty;
    public string ParentLicenseCode { get; set; } = string.Empty;
    public DateTime ParentEndDate { get; set; }
    public int ParentRenewalCount { get; set; }
    public CRSProduct ParentProduct { get; set; } = CRSProduct.CRS_PRODUCTID_UKNOWN;
    public LicenseType? InternalLicenseType { get; set; }

    public SubscriptionInfo(ISubscriptionInfoReader infoReader, ISubscriptionInfoWriter infoWriter)
    {
        Reader = infoReader;
        Writer = infoWriter;
    }

    public SubscriptionInfo() { }

    public virtual async Task<int> Load()
    {
        return await Reader.ReadSubscriptionInfo(this);
    }

    internal virtual async Task<int> Save()
    {
        return await Writer.WriteSubscriptionInfo(this);
    }

    internal virtual async Task<int> Remove()
    {
        return await Reader.RemoveSubscriptionInfo();
    }

    internal virtual async Task<bool> SourceExist()
    {
        return await Reader.SourceExist();
    }

    /// <summary>
    /// Starts from UNKNOWN, so an unset EndDate stays UNKNOWN. The result is saved in every case.
    /// </summary>
    public virtual async Task<LicenseValidity> SetLicenseStatus()
    {
        LicenseValidity = LicenseValidity.UNKNOWN;
        long daysLeft = EndDate.Subtract(DateTime.Now).Days;

        if (DateTime.MinValue != EndDate)
        {
            // Once now reaches EndDate, IsExpired decides between GRACE and EXPIRED.
            if (DateTime.Compare(DateTime.Now, EndDate) >= 0)
            {
                if (IsExpired())
                {
                    LicenseValidity = LicenseValidity.EXPIRED;
                }
                else
                {
                    LicenseValidity = LicenseValidity.GRACE;
                }
            }
            else
            {
                LicenseValidity = LicenseValidity.ACTIVE;
            }
        }

        await Save();
        return LicenseValidity;
    }

    internal virtual bool HasValidActivationDate()
    {
        bool isvalid = true;
        // DateTime.Today is midnight, so an ActivationDate later today with a time part counts as
        // after today and returns false.
        if (DateTime.Compare(DateTime.Today, ActivationDate) < 0)
        {
            //password's activation date cannot be after today's date
            isvalid = false;
        }
        return isvalid;
    }

    /// <summary>
    /// Returns 0 without saving unless both dates are set. If the new day count is above DaysLeft,
    /// which rereads the clock, the result is 20032. If it is below -30, for example 31 days past
    /// EndDate, the result is 20033. Otherwise the result is whatever Save returns.
    /// </summary>
    internal virtual async Task<int> UpdateDaysLeft()
    {
        int error = 0;
        DateTime activationDate = DateTime.Now;
        long? newDaysLeft = null;
        if (EndDate != DateTime.MinValue && ActivationDate != DateTime.MinValue)
        {
            newDaysLeft = EndDate.Subtract(activationDate).Days;
            if (newDaysLeft > DaysLeft)
            {
                error = CRSSubscriptionConstants.ACTIVATION_ERROR_BASE + 32;
            }
            else if (newDaysLeft < -CRSSubscriptionConstants.GRACE_PERIOD_LENGTH)
            {
                error = CRSSubscriptionConstants.ACTIVATION_ERROR_BASE + 33;
            }
            else
            {
                error = await Save();
            }
        }

        return error;
    }

    internal virtual async Task<BoolResult> InfoIsCompromised()
    {
        return await Reader.IsCompromised();
    }

    public virtual bool InFullMode()
    {
        return AppMode == AppMode.APPMODE_CRS_FULL;
    }

    /// <summary>
    /// Only these four products count as Lite. Unknown and all other products return false.
    /// </summary>
    public virtual bool InLiteEdition()
    {
        switch (Product)
        {
            case CRSProduct.CRS_PRODUCTID_STD_LITE:
            case CRSProduct.CRS_PRODUCTID_RDW_LITE:
            case CRSProduct.CRS_PRODUCTID_VIN_LITE:
            case CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE:
                return true;
            default:
                return false;
        }
    }

    public virtual bool IsExpired()
    {
        bool isExpired = true;
        DateTime now = DateTime.Now;
        // Expiry falls 30 days after EndDate at the same time of day. An unset EndDate (MinValue)
        // therefore reports expired.
        DateTime expirationWithGrace = EndDate.AddDays(CRSSubscriptionConstants.GRACE_PERIOD_LENGTH);

        //if current date has not exceeded the date+30 days then we are still good to go (no LockDown as of current implementation)
        if (DateTime.Compare(now, expirationWithGrace) < 0)
        {
            isExpired = false;
        }

        return isExpired;
    }
}
