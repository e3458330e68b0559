/*
 * App config fields: version string, minimum OS version and source link.
 */
using System;

namespace com.fennozo.DrasaZo.Models
{
    public interface IAppConfig
    {
        string Version { get; set; }

        string MinOS { get; set; }

        string Source { get; set; }

    }
}
