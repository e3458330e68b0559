/*
 * Describes a downloadable file by names, version, URL, optional size, a progress value and a
 * read-only type.
 */
using System;

namespace com.fennozo.DrasaZo.Models
{
    public interface IFile
    {
        string Name { get; set; }

        string FileName { get; set; }

        string Version { get; set; }

        string Url { get; set; }

        ulong? Size { get; set; }

        double FileProgress { get; set; }

        string Type { get; }
    }
}
