/*
 * Base for downloadable update files: subclasses supply FileName and may override Url, which by
 * default joins Release, Name and FileName under a fixed download root.
 */
namespace com.fennozo.UpdateBusinessEntities
{
    public abstract class UpdateFileViewModel
    {
        public virtual string? FileName { get; set; }

        public virtual string? Name { get; set; }

        public virtual string? Url
        {
            get
            {
                // A null Release, Name or FileName is interpolated as empty text, leaving an empty
                // path segment.
                return $"https://www.fennozo.info/CRSUpdates/{Release}/{Name}/{FileName}";
            }
        }

        public virtual string? Release { get; set; }
    }
}
