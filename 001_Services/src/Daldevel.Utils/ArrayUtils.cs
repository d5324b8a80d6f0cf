using System.Collections;

namespace Daldevel.Utils
{
    /// <summary>
    /// Array and collection helpers.
    /// </summary>
    public static class ArrayUtils
    {
        /// <summary>
        /// A shared empty string array.
        /// </summary>
        public static readonly string[] Empty = new string[0];

        /// <summary>
        /// A shared empty array of <typeparamref name="T"/>.
        /// </summary>
        public static T[] EmptyArray<T>()
        {
            return EmptyHolder<T>.Value;
        }

        /// <summary>
        /// True if the collection is null or has no item.
        /// </summary>
        public static bool IsNullOrEmpty(IEnumerable items)
        {
            if (items == null)
            {
                return true;
            }
            ICollection collection = items as ICollection;
            if (collection != null)
            {
                return collection.Count == 0;
            }
            IEnumerator enumerator = items.GetEnumerator();
            return !enumerator.MoveNext();
        }

        /// <summary>
        /// True if the sequence is null or has no item.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this System.Collections.Generic.IEnumerable<T> items)
        {
            return IsNullOrEmpty((IEnumerable)items);
        }

        private static class EmptyHolder<T>
        {
            public static readonly T[] Value = new T[0];
        }
    }
}
