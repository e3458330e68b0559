/*
 * Converts a custom settings object to a string and back again.
 */
using System;

namespace com.fennozo.CRS.Windows.Models.CustomSettings
{
    public interface ICustomSettingsSerialiser
    {
        String Serialise(object customSettings);
        Object Deserialise(String settings);
    }
}
