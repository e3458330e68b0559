namespace com.fennozo.CRS.Windows.Services.StringService
{
    using System.Collections.Generic;

    /// <summary>
    /// The string service.
    /// </summary>
    public interface IStringService
    {
        /// <summary>
        /// Check if the text if numeric without typical CRSException
        /// </summary>
        bool IsTextNumericNoError(string text);

        /// <summary>
        /// The split.
        /// </summary>
        IEnumerable<string> Split(string intput, int chunkSize);
    }
}
