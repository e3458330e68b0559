using System.Collections;

namespace com.fennozo.CRSGlobals.Models
{
    /// <summary>
    /// Represents a read-only collection of results with commonly used type.
    /// </summary>
    /// <typeparam name="T">The type of elements in the result set.</typeparam>
    public class ResultSet<T> : IReadOnlyList<T>
    {
        /// <summary>
        /// Assigned only in the constructors; the class exposes no way to add or remove items.
        /// </summary>
        private IReadOnlyList<T> Items;

        /// <summary>
        /// Initializes a new instance of the ResultSet class with the specified results.
        /// </summary>
        /// <param name="results">Enumerable collection of results to initialize the set.</param>
        public ResultSet(IEnumerable<T> results)
        {
            // Copies the sequence into a new list, enumerating it once, so later changes to the
            // source are not seen here; a null source throws from the List constructor.
            this.Items = new List<T>(results);
        }

        /// <summary>
        /// Initializes a new instance of the ResultSet class with the specified results.
        /// </summary>
        /// <param name="results">Read-only list of results to initialize the set.</param>
        public ResultSet(IReadOnlyList<T> results)
        {
            // Wraps the given list without copying, so changes to an underlying mutable list show
            // through. A List<T> argument binds to this overload, being the more specific match,
            // and is therefore wrapped, not copied.
            this.Items = results;
        }

        /// <summary>
        /// Initializes a new instance of the ResultSet class as an empty set.
        /// </summary>
        public ResultSet()
        {
            // Empty set: Count is 0 and enumeration yields nothing.
            Items = [];
        }

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to retrieve.</param>
        /// <returns>The element at the specified index.</returns>
        public T this[int index] => Items[index];

        /// <summary>
        /// Gets the total number of elements in the result set.
        /// </summary>
        public int Count => Items.Count;

        /// <summary>
        /// Returns an enumerator that iterates through the result set.
        /// </summary>
        /// <returns>An enumerator for the result set.</returns>
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        /// <summary>
        /// Returns an enumerator that iterates through the result set.
        /// </summary>
        /// <returns>An enumerator for the result set.</returns>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Provides extension methods to convert collections to ResultSet instances.
    /// </summary>
    public static class ResultSetEx
    {
        /// <summary>
        /// Converts a read-only list to a ResultSet.
        /// </summary>
        /// <typeparam name="T">The type of elements in the collection.</typeparam>
        /// <param name="values">The read-only list to convert.</param>
        /// <returns>A new ResultSet containing the elements from the provided list.</returns>
        public static ResultSet<T> ToResultSet<T>(this IReadOnlyList<T> values) => new ResultSet<T>(values);
      
        /// <summary>
        /// Converts an enumerable collection to a ResultSet.
        /// </summary>
        /// <typeparam name="T">The type of elements in the collection.</typeparam>
        /// <param name="values">The enumerable collection to convert.</param>
        /// <returns>A new ResultSet containing the elements from the provided collection.</returns>
        public static ResultSet<T> ToResultSet<T>(this IEnumerable<T> values) => new ResultSet<T>(values);
    }
}
