/*
 * Holds a user name and a password, and refuses null, empty or whitespace values for either one at
 * construction.
 */
using System;

namespace com.fennozo.BriviDex.Http
{
    internal class BasicUserAuthentication : IUserAuthentication
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        public BasicUserAuthentication(string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(userName))
                throw new ArgumentNullException(nameof(userName));

            if (string.IsNullOrWhiteSpace(password))
                throw new ArgumentNullException(nameof(password));

            UserName = userName;
            Password = password;
        }
    }
}
