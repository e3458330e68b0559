/*
 * One remote server entry: name, URL, optional port and authentication settings.
 */
using Newtonsoft.Json;

using com.fennozo.CRSGlobals.Constants;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class Server
    {
        public string Name { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// The getter is private, so other code can assign the port but not read it.
        /// </summary>
        public ushort? Port { private get; set; }

        public Authentication Authentication { get; set; }
    }
}
