using System;
using System.Collections.Generic;

namespace Daldevel.Utils
{
    /// <summary>
    /// Small sequence and value helpers.
    /// </summary>
    public static class ExtensionUtils
    {
        /// <summary>
        /// Runs <paramref name="action"/> on each item (nothing for a null sequence).
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (items == null || action == null)
            {
                return;
            }
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Lower-case hexadecimal text of bytes (empty for null).
        /// </summary>
        public static string ToHex(byte[] bytes)
        {
            return StringUtils.ByteArrayToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>
        /// An array holding the single item.
        /// </summary>
        public static T[] ToSingleArray<T>(T item)
        {
            return new T[] { item };
        }
    }
}
