/*
 * Holds a video capture device's display name and moniker string. Blank values are rejected when
 * the object is built, and two devices are compared using both values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using com.fennozo.CRS.Windows.Models.Exceptions;


namespace com.fennozo.CRS.Windows.Models.Camera
{
    public class VideoDevice : IEquatable<VideoDevice>
    {
        private enum Errors
        {
            VIDEODEVICE_NAME_ARGUMENTNULL_EXCEPTION = 51201,
            VIDEODEVICE_MONIKERSTRING_ARGUMENTNULL_EXCEPTION = 51202
        }

        /// <summary>
        /// A null, empty or whitespace-only value throws a CRSException that wraps an
        /// ArgumentNullException with this class's error code. The name is checked first, so if
        /// both values are blank, only the name error is raised.
        /// </summary>
        public VideoDevice(string name, string monikerString)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw CRSException.Create((int)Errors.VIDEODEVICE_NAME_ARGUMENTNULL_EXCEPTION, new ArgumentNullException(nameof(name)));
            }

            if (string.IsNullOrWhiteSpace(monikerString))
            {
                throw CRSException.Create((int)Errors.VIDEODEVICE_MONIKERSTRING_ARGUMENTNULL_EXCEPTION, new ArgumentNullException(nameof(monikerString)));
            }

            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; set; }

        public string MonikerString { get; set; }

        /// <summary>
        /// Equal only when both the moniker and the name match under case-sensitive ordinal
        /// comparison. A null argument is never equal.
        /// </summary>
        public bool Equals([AllowNull] VideoDevice other)
        {
            return other != null && other.MonikerString == MonikerString && other.Name == Name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
