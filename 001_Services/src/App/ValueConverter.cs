using System;
using System.Globalization;

namespace App
{
    /// <summary>
    /// Converts loosely typed values.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// The value as an integer (numbers, numeric text); <paramref name="defaultValue"/> for anything else.
        /// </summary>
        public static int GetInt(object value, int defaultValue)
        {
            if (value == null || value == DBNull.Value)
            {
                return defaultValue;
            }
            if (value is int)
            {
                return (int)value;
            }
            if (value is IConvertible && !(value is string))
            {
                try
                {
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return defaultValue;
                }
            }
            int result;
            return int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }
    }
}
