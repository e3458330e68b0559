namespace com.fennozo.CRSSubscription;

/// <summary>
/// Activation used by the offline activation views to calculate the activation code that belongs to the entered activation information.
/// </summary>
public class CRSActivation : Activation
{
    /// <summary>
    /// Calculates the complete activation code for the given activation information and the loaded subscription info.
    /// </summary>
    /// <returns>
    /// Error code
    /// </returns>
    /// <param name='completeActivationCode'>
    /// Complete activation code.
    /// </param>
    /// <param name='activationInfo'>
    /// Activation information.
    /// </param>
    public int CalculateCompleteActivationCode(out string completeActivationCode, ActivationInformation activationInfo)
    {
        setActivationInfo(activationInfo, activationInfo.RequestAction);

        // These fields of SubscriptionInfo are replaced, not merged: after this method they hold
        // the entered values instead of the loaded ones.
        SubscriptionInfo.LicenseCode = activationInfo.LicenseCode;
        SubscriptionInfo.DeviceID = activationInfo.IDCode;
        SubscriptionInfo.Product = activationInfo.Product;
        SubscriptionInfo.EndDate = activationInfo.EndDate;
        SubscriptionInfo.RenewalCount = activationInfo.RenewalCount;

        return CalculateCompleteActivationCode(out completeActivationCode);
    }
}
