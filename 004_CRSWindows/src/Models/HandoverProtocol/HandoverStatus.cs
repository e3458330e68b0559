using System;
using System.Collections.Generic;

namespace com.fennozo.CRS.Windows.Models.HandoverProtocol
{
    /// <summary>
    /// A handover form submitted to the handover protocol service, with the state of its recipients.
    /// </summary>
    public class HandoverStatus
    {
        public string HandoverId { get; set; }

        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<RecipientStatus> RecipientStatuses { get; set; } = new();
    }
}
