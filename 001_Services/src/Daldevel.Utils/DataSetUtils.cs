using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Daldevel.Utils
{
    /// <summary>
    /// Data set and data table helpers.
    /// </summary>
    public static class DataSetUtils
    {
        /// <summary>
        /// True if the value is null or DBNull.
        /// </summary>
        public static bool IsNullOrDBNull(object value)
        {
            return value == null || value == DBNull.Value;
        }

        /// <summary>
        /// True if the value is null, DBNull or an empty text.
        /// </summary>
        public static bool IsNullOrDBNullOrEmpty(object value)
        {
            return IsNullOrDBNull(value) || (value is string && ((string)value).Length == 0);
        }

        /// <summary>
        /// A table with one column per public readable property of <typeparamref name="T"/> and one row per item.
        /// </summary>
        public static DataTable ConvertListToDataTable<T>(IEnumerable<T> items)
        {
            DataTable table = new DataTable(typeof(T).Name);
            List<PropertyInfo> properties = new List<PropertyInfo>();
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                table.Columns.Add(property.Name, type);
                properties.Add(property);
            }
            if (items != null)
            {
                foreach (T item in items)
                {
                    DataRow row = table.NewRow();
                    foreach (PropertyInfo property in properties)
                    {
                        row[property.Name] = property.GetValue(item, null) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        }
    }
}
