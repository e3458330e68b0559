/*
 * Collects a client licence and a start time for a VrsDataRequestInfo, which is built from the
 * builder itself.
 */
using System;

namespace com.fennozo.BriviDex.Models.Builders
{
    public class VrsDataRequestInfoBuilder
    {
        private string _clientLicense;
        /// <summary>
        /// Stays default(DateTime), that is DateTime.MinValue, if SetStartTime is never called.
        /// </summary>
        private DateTime _from;

        public string GetClientLicense()
            => _clientLicense;

        public DateTime GetStartTime()
            => _from;

        public VrsDataRequestInfoBuilder SetClientLicense(string clientLicense)
        {
            _clientLicense = clientLicense;
            return this;
        }

        public VrsDataRequestInfoBuilder SetStartTime(DateTime from)
        {
            _from = from;
            return this;
        }

        public VrsDataRequestInfo Build()
            => new VrsDataRequestInfo(this);
    }
}
