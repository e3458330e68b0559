/*
 * Builds support contact text from localized resources on every read: the helpdesk line, two line
 * breaks, then the support prompt followed by a fixed mail address.
 */
using CRS.Fennozo.Resources.Windows;

namespace com.fennozo.CRS.Windows.Models;
public class ContactInfoModel
{
    public static string SupportContactInfo => $"{Resource.ACTIVATION_CONTACT_HELPDESK_PHONENUMBER}{Environment.NewLine}{Environment.NewLine}{Resource.SUPPORT_NEEDED_QUESTION_PLEASE_CONTACT}crs.support@rescue-vendor.example";
}
