using System;
using System.Globalization;
using Microsoft.Win32;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads values from the registry without throwing when a key or value is missing.
    /// </summary>
    public static class RegistryUtils
    {
        private static object GetValue(RegistryKey root, string keyPath, string valueName)
        {
            if (root == null || string.IsNullOrEmpty(keyPath))
            {
                return null;
            }
            try
            {
                using (RegistryKey key = root.OpenSubKey(keyPath, false))
                {
                    return key == null ? null : key.GetValue(valueName);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A string value, or null when it is missing.
        /// </summary>
        public static string GetStringValue(RegistryKey root, string keyPath, string valueName)
        {
            object value = GetValue(root, keyPath, valueName);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An integer value, or null when it is missing or not a number.
        /// </summary>
        public static int? GetIntegerValue(RegistryKey root, string keyPath, string valueName)
        {
            object value = GetValue(root, keyPath, valueName);
            if (value == null)
            {
                return null;
            }
            if (value is int)
            {
                return (int)value;
            }
            int result;
            if (int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// A boolean value (a number, "true"/"false" or "yes"/"no"), or null when it is missing or not one.
        /// </summary>
        public static bool? GetNullableBoolValue(RegistryKey root, string keyPath, string valueName)
        {
            object value = GetValue(root, keyPath, valueName);
            if (value == null)
            {
                return null;
            }
            if (value is int)
            {
                return (int)value != 0;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            bool flag;
            if (bool.TryParse(text, out flag))
            {
                return flag;
            }
            int number;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            if (string.Equals(text, "yes", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(text, "no", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return null;
        }
    }
}
