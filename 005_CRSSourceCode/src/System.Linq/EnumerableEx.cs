using System.Collections.Generic;

namespace System.Linq
{
    public static class EnumerableEx
    {
        /// <summary>
        /// An identity function. This means given an input itself will be returned
        /// plain and simple.
        /// ex. Id(1) = 1,  Id(2) = 2,  Id("Hello") = "Hello"
        /// </summary>
        /// <typeparam name="TSource">Any Type</typeparam>
        /// <param name="source">input to return itself</param>
        /// <returns>return input itself</returns>
        public static TSource Id<TSource>(TSource source)
        {
            return source;
        }

        #region ConcatAll & Return
        /// <summary>
        /// Concats each of IEnumerables and returns a combined sequence
        /// The null sequence will be ignored.
        /// </summary>
        /// <typeparam name="TSource">Any type</typeparam>
        /// <param name="sources">any number of any type of IEnumerables</param>
        /// <returns>IEnumerable<TSource> a combined sequence</returns>
        public static IEnumerable<TSource> ConcatAll<TSource>(
            params IEnumerable<TSource>[] sources)
        {
            // Null sequences are dropped before flattening. The remaining sequences keep their
            // order, and so do their elements.
            return (sources.WhereNot(x => x == null)
                           .SelectMany(Id));
        }

        /// <summary>
        /// 'Return' operator
        /// Constructs a trivial monad from a given source.
        /// It takes an object and returns an enumerable of 1 element.
        /// ex.
        ///    Return 1 returns [1]
        ///    Return "Hello" returns ["Hello"]
        /// </summary>
        /// <typeparam name="TSource">Any type</typeparam>
        /// <param name="source">given a source of any type</param>
        /// <returns>IEnumerable<TSource> a sequence containing the given source</returns>
        public static IEnumerable<TSource> Return<TSource>(TSource source)
        {
            // As an iterator, nothing runs until enumeration. Each enumeration yields the one
            // element again, null included.
            yield return source;
        }

        /// <summary>
        /// Transfrom Variable Arguments to Array
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="sources"></param>
        /// <returns></returns>
        public static TSource[] Of<TSource>(params TSource[] sources)
        {
            // The params array is returned as is, so a caller passing an array gets that same
            // instance back.
            return sources;
        }

        #endregion ConcatAll & Return

        /// <summary>
        /// Filters the elements of an IEnumerable<T> having not the given condition.
        /// </summary>
        /// 
        /// <returns>
        /// An IEnumerable<T> that contains elements from the input sequence,
        /// which failed the filter condition, i.e. the opposite of <see cref="IEnumerable<TSource>.Where"/>.
        /// </returns>
        /// <param name="source">An <see cref="IEnumerable<T>"/> to filter its elements.</param>
        /// <param name="predicate">A function tester for source elements.</param>
        public static IEnumerable<TSource> WhereNot<TSource>(
            this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            // The predicate runs lazily, once per element on each enumeration.
            return (source.Where(x => !predicate(x)));
        }

        /// <summary>
        /// Creates a string, without separators, from IEnumerable<char>
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string StringConcat(this IEnumerable<char> source)
        {
            return (String.Concat(source));
        }

        /// <summary>
        /// Joins all elements of IEnumerable<T> into a string, separated by separator
        /// </summary>
        /// <param name="source"></param>
        /// <param name="separator"></param>
        public static string StringJoin<T>(this IEnumerable<T> source, string separator)
        {
            // String.Join writes null elements as empty text.
            return (String.Join(separator, source));
        }

        /// <summary>
        /// Returns true if source is empty, else false
        /// It is equivalent to !Any()
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool None<TSource>(this IEnumerable<TSource> source)
        {
            return (!source.Any());
        }
        
        /// <summary>
        /// Returns true if no element of source satisfies predicate, else false
        /// It is equivalent to !Any(predicate)
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static bool None<TSource>(
            this IEnumerable<TSource> source, Func<TSource, bool> predicate = null)
        {
            // The predicate must not be null, because Any throws ArgumentNullException for it. A
            // call with no predicate binds to the overload above.
            return (!source.Any(predicate));
        }

        /// <summary>
        /// Takes two elements. If only when one element is present, returns true else false
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsExactlyOne<TSource>(this IEnumerable<TSource> source)
        {
            // Take(2) stops after a second element, so long or endless sequences are never fully
            // read. Lengths 0 and 3 both give false, and only length 1 gives true.
            return ((source.Take(2).Count() == 1));
        }
    }
}
