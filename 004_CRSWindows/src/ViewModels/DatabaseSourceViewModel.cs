/*
 * Base for the two database sources, local and online; the static properties build fresh instances
 * on every access. Equality and hashing use only the DatabaseSource value, so separate instances
 * of one source compare equal.
 */
using System.Collections.Frozen;
using System.Linq;
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Models;

namespace com.fennozo.CRS.Windows.ViewModels
{
    public abstract class DatabaseSourceViewModel
    {
        public abstract DatabaseSource DatabaseSource { get; }
        public abstract string Name { get; }

        protected DatabaseSourceViewModel()
        {
        }

        static public LocalDatabaseSourceViewModel Local => new LocalDatabaseSourceViewModel();
        static public OnlineDatabaseSourceViewModel Online => new OnlineDatabaseSourceViewModel();

        static public FrozenSet<DatabaseSourceViewModel> DatabaseSources =>
            new[] { (DatabaseSourceViewModel)Online, (DatabaseSourceViewModel)Local }.ToFrozenSet();

        /// <summary>
        /// Returns the view model for the given source, falling back to Online when none matches.
        /// </summary>
        static public DatabaseSourceViewModel OfDatabaseSource(DatabaseSource databaseSource) =>
            DatabaseSources.FirstOrDefault(vm => vm.DatabaseSource == databaseSource, Online);

        public override bool Equals(object? obj) => obj is DatabaseSourceViewModel other && DatabaseSource == other.DatabaseSource;

        public override int GetHashCode() => DatabaseSource.GetHashCode();
    }
}
