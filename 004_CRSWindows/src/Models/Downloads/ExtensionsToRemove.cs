/*
 * Wraps an array of file extension strings behind a get-only property.
 */
namespace com.fennozo.CRS.Windows.Models.Downloads
{
    public class ExtensionsToRemove
    {
        public string[] Extension { get; }
    }
}
