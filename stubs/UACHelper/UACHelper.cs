// Stand-in for UACHelper's UACHelper class (UACHelper package), written for this project.
using System.Security.Claims;
using System.Security.Principal;

namespace UACHelper
{
    /// <summary>
    /// Tells whether the user is an administrator and whether the process runs elevated.
    /// </summary>
    public static class UACHelper
    {
        private const string AdministratorsSid = "S-1-5-32-544";

        /// <summary>
        /// <c>true</c> if the process runs elevated (on Linux and macOS: as root).
        /// </summary>
        public static bool IsElevated => Environment.IsPrivilegedProcess;

        /// <summary>
        /// <c>true</c> if the user is a member of the Administrators group, elevated or not (on Linux and macOS: is root).
        /// </summary>
        public static bool IsAdministrator
        {
            get
            {
                if (!OperatingSystem.IsWindows())
                {
                    return Environment.IsPrivilegedProcess;
                }
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    // Without elevation UAC keeps the Administrators group in the token as a deny-only group.
                    return identity.Claims.Any(claim => (claim.Type == ClaimTypes.GroupSid || claim.Type == ClaimTypes.DenyOnlySid)
                                                        && claim.Value == AdministratorsSid);
                }
            }
        }
    }
}
