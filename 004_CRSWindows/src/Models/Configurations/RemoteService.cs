/*
 * Remote-service section of the configuration. Its on/off switches are nullable and stay null when
 * unset, and Servers starts as an empty HashSet.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using com.fennozo.CRSGlobals.Constants;
using com.fennozo.CRSGlobals.Constants.Enums;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class RemoteService
    {
        public RemoteService()
        {
            Servers = new HashSet<Server>();
        }

        public bool? EnableOnlineServices { get; set; }

        public bool? EnableDispatchCentre { get; set; }

        public ICollection<Server> Servers { get; set; }

        public bool? BypassSystemProxy { get; set; }
    }
}
