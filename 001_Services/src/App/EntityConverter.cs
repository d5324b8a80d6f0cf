using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
    /// <summary>
    /// Turns query results into log and history entities: each column fills the property of the same name.
    /// </summary>
    public static class EntityConverter
    {
        /// <summary>
        /// Connection log entries from a result table (null gives none).
        /// </summary>
        public static ConnectionLogEntity[] ToConnectionLogEntities(DataTable table)
        {
            return Map<ConnectionLogEntity>(table);
        }

        /// <summary>
        /// Connection log entries from the table a server returned (same columns as the log table).
        /// </summary>
        public static ConnectionLogEntity[] ConvertResultToConnectionLogEntity(DataTable table)
        {
            return Map<ConnectionLogEntity>(table);
        }

        /// <summary>
        /// Entry history records from a result table (null gives none).
        /// </summary>
        public static ConnectionHistoryEntity[] ToConnectionHistoryEntities(DataTable table)
        {
            return Map<ConnectionHistoryEntity>(table);
        }

        private static T[] Map<T>(DataTable table) where T : new()
        {
            if (table == null || table.Rows.Count == 0)
            {
                return new T[0];
            }
            Dictionary<DataColumn, PropertyInfo> columns = new Dictionary<DataColumn, PropertyInfo>();
            foreach (DataColumn column in table.Columns)
            {
                PropertyInfo property = typeof(T).GetProperty(column.ColumnName.Replace("_", string.Empty), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                    ?? typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    columns[column] = property;
                }
            }
            List<T> result = new List<T>(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                T entity = new T();
                foreach (KeyValuePair<DataColumn, PropertyInfo> pair in columns)
                {
                    object value = row[pair.Key];
                    if (value == null || value == DBNull.Value)
                    {
                        continue;
                    }
                    pair.Value.SetValue(entity, ConvertValue(value, pair.Value.PropertyType), null);
                }
                result.Add(entity);
            }
            return result.ToArray();
        }

        private static object ConvertValue(object value, Type targetType)
        {
            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(Guid))
            {
                return value is byte[] ? new Guid((byte[])value) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            if (type.IsEnum)
            {
                string text = value as string;
                return text != null && !char.IsDigit(text.TrimStart('-')[0]) ? Enum.Parse(type, text, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool) && value is string)
            {
                string text = ((string)value).Trim();
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (value is string && type != typeof(string))
            {
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromInvariantString((string)value);
                }
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
