using System;
using System.Globalization;

namespace Daldevel.Utils
{
    /// <summary>
    /// MAC address helpers.
    /// </summary>
    public static class MACAddressUtils
    {
        /// <summary>
        /// Parses a MAC address written as 12 hexadecimal digits, with or without ':', '-' or '.' separators.
        /// </summary>
        public static bool TryConvertToByteArray(string macAddress, out byte[] bytes)
        {
            bytes = null;
            if (string.IsNullOrEmpty(macAddress))
            {
                return false;
            }
            string hex = macAddress.Trim().Replace(":", string.Empty).Replace("-", string.Empty).Replace(".", string.Empty).Replace(" ", string.Empty);
            if (hex.Length != 12)
            {
                return false;
            }
            byte[] result = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result[i]))
                {
                    return false;
                }
            }
            bytes = result;
            return true;
        }
    }
}
