namespace com.fennozo.DrasaZo.Models
{
    public abstract class UpdateFile : IFile
    {
        public string Name { get; set; }

        public string FileName { get; set; }

        public string Version { get; set; }

        public string Url { get; set; }

        public ulong? Size { get; set; }

        public double FileProgress { get; set; }

        public string Type => GetType().Name;
    }
}
