/*
 * Online database source, shown in the UI by its localized resource name through ToString.
 */
using System.Collections.Frozen;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public sealed class OnlineDatabaseSourceViewModel : DatabaseSourceViewModel
    {
        public override DatabaseSource DatabaseSource => DatabaseSource.Online;
        public override string Name => Resource.DATABASE_SOURCE_ONLINE;
        public override string ToString() => Name;
    }
}
