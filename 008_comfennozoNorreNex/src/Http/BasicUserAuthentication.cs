using System;

namespace com.fennozo.NorreNex.Http
{
    /// <summary>
    /// Implements basic user name and password authentication
    /// </summary>
    internal class BasicUserAuthentication: IUserAuthentication
    {

        /// <summary>
        /// Gets the UserName
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets the Password
        /// </summary>
        public string Password { get; set; }


        /// <summary>
        /// Empty or whitespace-only values also throw ArgumentNullException here, not only null.
        /// </summary>
        public BasicUserAuthentication(string userName, string password)
        {
            if(string.IsNullOrWhiteSpace(userName))
            {
                throw new ArgumentNullException(nameof(userName));
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            this.UserName = userName;
            this.Password = password;
        }
    }
}
