using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace App
{
    /// <summary>
    /// An ordered list of items (entries, data sources, attachments) that the XML serializer reads and writes as a
    /// sequence of elements.
    /// </summary>
    [Serializable]
    public class ItemList<T> : Collection<T>
    {
        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public ItemList()
        {
        }

        /// <summary>
        /// Appends every item of a sequence.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (T item in items.ToList())
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Sorts the items in place.
        /// </summary>
        public void Sort(Comparison<T> comparison)
        {
            List<T> list = this.Items as List<T>;
            if (list != null)
            {
                list.Sort(comparison);
                return;
            }
            T[] items = this.Items.ToArray();
            Array.Sort(items, comparison);
            this.Items.Clear();
            foreach (T item in items)
            {
                this.Items.Add(item);
            }
        }

        /// <summary>
        /// Sorts the items in place with a comparer.
        /// </summary>
        public void Sort(IComparer<T> comparer)
        {
            this.Sort((comparer ?? Comparer<T>.Default).Compare);
        }

        /// <summary>
        /// Runs an action on each item.
        /// </summary>
        public void ForEach(Action<T> action)
        {
            foreach (T item in this.ToArray())
            {
                action(item);
            }
        }

        /// <summary>
        /// The items as a new array.
        /// </summary>
        public T[] ToArray()
        {
            T[] result = new T[this.Count];
            this.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// The items as records (a new array), for reports.
        /// </summary>
        public T[] ToRecords()
        {
            return this.ToArray();
        }
    }
}
