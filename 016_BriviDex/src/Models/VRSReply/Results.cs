using System;
using System.Collections;
using System.Collections.Generic;

namespace com.fennozo.BriviDex.Models.VRSReply
{
    /// <summary>
    /// List wrapper that satisfies XmlSerializer's collection rules: it has a public parameterless
    /// constructor, Add, and an int indexer. Every member delegates to the inner list.
    /// </summary>
    public class Results<T> : IList<T>
    {
        /// <summary>
        /// Assigned only in the constructor, so it is never null inside this class.
        /// </summary>
        private IList<T> Items { get; set; }

        /// <summary>
        /// Gets the T at the specified index.
        /// </summary>
        /// <value>The T.</value>
        public T this[int index] { get { return Items[index]; } set { this.Items[index] = value; } }
        /// <summary>
        /// Gets the number of elements contained in the <seealso cref="T:System.Collections.Generic.ICollection`1" />.
        /// </summary>
        /// <value>The count.</value>
        public int Count { get { return Items.Count; } }
        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly { get { return Items.IsReadOnly; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="Results{T}"/> class.
        /// </summary>
        public Results()
        {
            this.Items = new List<T>();
        }
        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(T item)
        {
            this.Items.Add(item);
        }
        /// <summary>Removes all items from the collection.</summary>
        public void Clear()
        {
            this.Items.Clear();
        }
        /// <summary>
        /// Determines whether the specified item contains item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the specified item contains item; otherwise, <c>false</c>.</returns>
        public bool Contains(T item)
        {
            // Contains, IndexOf and Remove use T's default equality. Remove takes out only the
            // first match.
            return Items.Contains(item);
        }
        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Throws if the array is null, if arrayIndex is negative, or if there is not enough
            // room from arrayIndex on.
            this.Items.CopyTo(array, arrayIndex);
        }
        public IEnumerator<T> GetEnumerator()
        {
            // The list's enumerator throws InvalidOperationException if the list is changed while
            // it is being enumerated.
            return this.Items.GetEnumerator();
        }
        /// <summary>Determines the index of a specific item in the collection.</summary>
        /// <param name="item">The object to retrieve the index of in the collection.</param>
        /// <returns>The index of the specified item or -1 if the item does not exist.</returns>
        public int IndexOf(T item)
        {
            return this.Items.IndexOf(item);
        }
        /// <summary>Inserts an item into the collection at the specified index.</summary>
        /// <param name="index">The index of the collection to insert the item into.</param>
        /// <param name="item">The object to be inserted into the collection.</param>
        public void Insert(int index, T item)
        {
            this.Items.Insert(index, item);
        }
        /// <summary>Removes the specified object from the collection.</summary>
        /// <param name="item">The object to remove from the collection.</param>
        /// <returns><see langword="true" /> if the item was successfully removed from the collection, otherwise <see langword="false" /> if unsuccessful or the item does not exist.</returns>
        public bool Remove(T item)
        {
            return this.Items.Remove(item);
        }
        /// <summary>Removes the item at the specified index.</summary>
        /// <param name="index">The index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            this.Items.RemoveAt(index);
        }
        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic version forwards here, so both share the same enumerator behaviour.
            return GetEnumerator();
        }
    }
}
