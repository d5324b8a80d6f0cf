using System;
using System.Data;
using System.Globalization;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads typed values from a data reader, turning DBNull into defaults.
    /// </summary>
    public static class DataReaderUtils
    {
        /// <summary>
        /// The ordinal of a column, -1 when the reader has no such column.
        /// </summary>
        public static int TryGetOrdinal(this IDataRecord reader, string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The text of a column, empty when it is null.
        /// </summary>
        public static string ReadString(IDataRecord reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return string.Empty;
            }
            object value = reader.GetValue(ordinal);
            return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An integer column, <paramref name="defaultValue"/> when it is null.
        /// </summary>
        public static int ReadInt(IDataRecord reader, int ordinal, int defaultValue)
        {
            if (reader.IsDBNull(ordinal))
            {
                return defaultValue;
            }
            return Convert.ToInt32(reader.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A GUID column (stored as a GUID, text or 16 bytes), <see cref="Guid.Empty"/> when it is null.
        /// </summary>
        public static Guid ReadGuid(IDataRecord reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return Guid.Empty;
            }
            object value = reader.GetValue(ordinal);
            if (value is Guid)
            {
                return (Guid)value;
            }
            byte[] bytes = value as byte[];
            if (bytes != null && bytes.Length == 16)
            {
                return new Guid(bytes);
            }
            return StringUtils.ToGuid(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A date column, <see cref="DateTime.MinValue"/> when it is null.
        /// </summary>
        public static DateTime ReadDateTime(IDataRecord reader, int ordinal)
        {
            DateTime? value = ReadNullableDateTime(reader, ordinal);
            return value ?? DateTime.MinValue;
        }

        /// <summary>
        /// A date column, null when it is null.
        /// </summary>
        public static DateTime? ReadNullableDateTime(IDataRecord reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return null;
            }
            object value = reader.GetValue(ordinal);
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An enum column stored as a number or a name; the default value of <typeparamref name="T"/> when it is null.
        /// </summary>
        public static T ReadEnum<T>(IDataRecord reader, int ordinal) where T : struct
        {
            if (reader.IsDBNull(ordinal))
            {
                return default(T);
            }
            object value = reader.GetValue(ordinal);
            string text = value as string;
            if (text != null)
            {
                return StringUtils.ToEnum(text, default(T));
            }
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
    }
}
