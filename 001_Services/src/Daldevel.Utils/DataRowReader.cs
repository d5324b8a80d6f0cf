using System;
using System.Data;
using System.Globalization;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads typed values from a data row by column name; a missing column or DBNull gives the default.
    /// </summary>
    public static class DataRowReader
    {
        private static object GetValue(DataRow row, string column)
        {
            if (row == null || row.Table == null || !row.Table.Columns.Contains(column))
            {
                return null;
            }
            object value = row[column];
            return value == DBNull.Value ? null : value;
        }

        /// <summary>
        /// The text of a column, null when missing.
        /// </summary>
        public static string GetString(DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A boolean column (bit, number or text), <paramref name="defaultValue"/> when missing.
        /// </summary>
        public static bool GetBoolean(DataRow row, string column, bool defaultValue)
        {
            object value = GetValue(row, column);
            if (value == null)
            {
                return defaultValue;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            bool flag;
            if (bool.TryParse(text, out flag))
            {
                return flag;
            }
            long number;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return defaultValue;
        }

        /// <summary>
        /// A date column (date or text), null when missing or not a date.
        /// </summary>
        public static DateTime? GetDateTime(DataRow row, string column)
        {
            object value = GetValue(row, column);
            if (value == null || value is DateTime)
            {
                return (DateTime?)value;
            }
            DateTime date;
            if (DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        /// <summary>
        /// A GUID column, <see cref="Guid.Empty"/> when missing.
        /// </summary>
        public static Guid GetGuid(DataRow row, string column)
        {
            return GetNullableGuid(row, column) ?? Guid.Empty;
        }

        /// <summary>
        /// A GUID column, null when missing or not a GUID.
        /// </summary>
        public static Guid? GetNullableGuid(DataRow row, string column)
        {
            object value = GetValue(row, column);
            if (value == null)
            {
                return null;
            }
            if (value is Guid)
            {
                return (Guid)value;
            }
            byte[] bytes = value as byte[];
            if (bytes != null && bytes.Length == 16)
            {
                return new Guid(bytes);
            }
            Guid guid;
            if (Guid.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out guid))
            {
                return guid;
            }
            return null;
        }
    }
}
