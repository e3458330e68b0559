/*
 * Local database source, shown in the UI by its localized resource name through ToString.
 */
using System.Collections.Frozen;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public sealed class LocalDatabaseSourceViewModel : DatabaseSourceViewModel
    {
        public override DatabaseSource DatabaseSource => DatabaseSource.Local;
        public override string Name => Resource.DATABASE_SOURCE_LOCAL;
        public override string ToString() => Name;
    }
}
