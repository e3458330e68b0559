namespace com.fennozo.CRS.Windows.Models
{
    /// <summary>
    /// The Fennozo document the document viewer opens next.
    /// </summary>
    public static class DocumentToOpen
    {
        /// <summary>
        /// Process-wide static that holds one value at a time. It must be set before the viewer
        /// opens.
        /// </summary>
        public static FennozoDocType FennozoDocTypeToOpen { get; set; }
    }
}
