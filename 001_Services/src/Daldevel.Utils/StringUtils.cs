using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// String helpers shared by the whole product.
    /// </summary>
    public static class StringUtils
    {
        private static readonly SecureString emptySecureString = CreateEmptySecureString();

        private static SecureString CreateEmptySecureString()
        {
            SecureString result = new SecureString();
            result.MakeReadOnly();
            return result;
        }

        /// <summary>
        /// A read-only empty secure string.
        /// </summary>
        public static SecureString EmptySecureString
        {
            get { return emptySecureString; }
        }

        #region Comparison and tests

        /// <summary>
        /// Compares two strings ignoring case (invariant culture); two nulls are equal.
        /// </summary>
        public static bool AreCaseInsensitiveEquals(this string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True if the string is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True if the secure string is null or has no character.
        /// </summary>
        public static bool IsNullOrEmpty(this SecureString value)
        {
            return value == null || value.Length == 0;
        }

        /// <summary>
        /// True if the text is a valid GUID.
        /// </summary>
        public static bool IsGuid(this string value)
        {
            Guid guid;
            return !string.IsNullOrEmpty(value) && Guid.TryParse(value.Trim(), out guid);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Returns an empty string instead of null.
        /// </summary>
        public static string NullToEmpty(this string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// A GUID from a GUID value or its text; <see cref="Guid.Empty"/> for anything else (null, DBNull, bad text).
        /// </summary>
        public static Guid ToGuid(this object value)
        {
            if (value is Guid)
            {
                return (Guid)value;
            }
            byte[] bytes = value as byte[];
            if (bytes != null && bytes.Length == 16)
            {
                return new Guid(bytes);
            }
            string text = value as string;
            Guid guid;
            if (!string.IsNullOrEmpty(text) && Guid.TryParse(text.Trim(), out guid))
            {
                return guid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// A GUID parsed from a text; <see cref="Guid.Empty"/> when the text is not one.
        /// </summary>
        public static Guid ToGuid(this string value)
        {
            return ToGuid((object)value);
        }

        /// <summary>
        /// A GUID parsed from a text; null when the text is empty or not a GUID.
        /// </summary>
        public static Guid? ToGuidNullable(this string value)
        {
            Guid guid;
            if (!string.IsNullOrEmpty(value) && Guid.TryParse(value.Trim(), out guid))
            {
                return guid;
            }
            return null;
        }

        /// <summary>
        /// <see cref="string.Format(IFormatProvider, string, object[])"/> in the current culture, on the format text.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format ?? string.Empty, args);
        }

        /// <summary>
        /// Parses an integer, returning <paramref name="defaultValue"/> when the text is not one.
        /// </summary>
        public static int ToInt(string value, int defaultValue)
        {
            int result;
            if (!string.IsNullOrEmpty(value) && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// Parses an enum value by name or number (case-insensitive), else returns <paramref name="defaultValue"/>.
        /// </summary>
        public static T ToEnum<T>(string value, T defaultValue) where T : struct
        {
            T result;
            if (!string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim(), true, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// UTF-8 bytes of a string (empty for null).
        /// </summary>
        public static byte[] ToBytes(string value)
        {
            return Encoding.UTF8.GetBytes(value ?? string.Empty);
        }

        /// <summary>
        /// Text of UTF-8 bytes (a byte order mark is skipped; empty for null).
        /// </summary>
        public static string FromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }
            int offset = bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(bytes, offset, bytes.Length - offset);
        }

        /// <summary>
        /// Hexadecimal (upper case) text of a byte array.
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Bytes of a hexadecimal text (either case).
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new byte[0];
            }
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("The hexadecimal string must have an even length.");
            }
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return result;
        }

        #endregion

        #region Secure strings

        /// <summary>
        /// Copies a plain string into a read-only secure string.
        /// </summary>
        public static SecureString ToSecureString(this string value)
        {
            SecureString result = new SecureString();
            if (value != null)
            {
                foreach (char c in value)
                {
                    result.AppendChar(c);
                }
            }
            result.MakeReadOnly();
            return result;
        }

        /// <summary>
        /// Reads the plain text of a secure string (empty for null).
        /// </summary>
        public static string FromSecureString(this SecureString value)
        {
            if (value == null || value.Length == 0)
            {
                return string.Empty;
            }
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(ptr, value.Length);
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(ptr);
                }
            }
        }

        /// <summary>
        /// Same as <see cref="FromSecureString"/>.
        /// </summary>
        public static string SecureStringToString(this SecureString value)
        {
            return FromSecureString(value);
        }

        #endregion

        #region Editing

        /// <summary>
        /// Joins the values with a separator (nulls count as empty).
        /// </summary>
        public static string Concat(IEnumerable<string> values, string separator)
        {
            if (values == null)
            {
                return string.Empty;
            }
            return string.Join(separator ?? string.Empty, values);
        }

        /// <summary>
        /// Appends a slash unless the text already ends with one ('/' or '\').
        /// </summary>
        public static string EnsureTraillingSlash(string value)
        {
            value = NullToEmpty(value);
            if (value.EndsWith("/", StringComparison.Ordinal) || value.EndsWith("\\", StringComparison.Ordinal))
            {
                return value;
            }
            return value + System.IO.Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Removes every trailing slash ('/' or '\').
        /// </summary>
        public static string RemoveTraillingSlash(string value)
        {
            return value == null ? null : value.TrimEnd('/', '\\');
        }

        /// <summary>
        /// Appends <paramref name="trailing"/> unless the text already ends with it.
        /// </summary>
        public static string EnsureTraillingString(this string value, string trailing)
        {
            value = NullToEmpty(value);
            if (string.IsNullOrEmpty(trailing) || value.EndsWith(trailing, StringComparison.Ordinal))
            {
                return value;
            }
            return value + trailing;
        }

        /// <summary>
        /// Puts the text between double quotes unless it already is.
        /// </summary>
        public static string QuoteString(string value)
        {
            value = NullToEmpty(value);
            if (value.Length >= 2 && value.StartsWith("\"", StringComparison.Ordinal) && value.EndsWith("\"", StringComparison.Ordinal))
            {
                return value;
            }
            return "\"" + value + "\"";
        }

        /// <summary>
        /// Removes the surrounding double (or single) quotes, if any.
        /// </summary>
        public static string RemoveQuotes(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            string trimmed = value.Trim();
            if (trimmed.Length >= 2 && ((trimmed[0] == '"' && trimmed[trimmed.Length - 1] == '"') || (trimmed[0] == '\'' && trimmed[trimmed.Length - 1] == '\'')))
            {
                return trimmed.Substring(1, trimmed.Length - 2);
            }
            return trimmed.Trim('"');
        }

        /// <summary>
        /// Replaces the first occurrence of <paramref name="oldValue"/>.
        /// </summary>
        public static string ReplaceFirst(string text, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
            {
                return text;
            }
            int index = text.IndexOf(oldValue, StringComparison.Ordinal);
            if (index < 0)
            {
                return text;
            }
            return text.Substring(0, index) + (newValue ?? string.Empty) + text.Substring(index + oldValue.Length);
        }

        /// <summary>
        /// Reverses the characters of a string.
        /// </summary>
        public static string Reverse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return NullToEmpty(value);
            }
            char[] chars = value.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// Removes <paramref name="prefix"/> from the start of the text as many times as it occurs there.
        /// </summary>
        public static string TrimStart(string value, string prefix)
        {
            value = NullToEmpty(value);
            if (string.IsNullOrEmpty(prefix))
            {
                return value;
            }
            while (value.StartsWith(prefix, StringComparison.Ordinal))
            {
                value = value.Substring(prefix.Length);
            }
            return value;
        }

        /// <summary>
        /// Cuts the text at the first occurrence of <paramref name="marker"/>; <paramref name="ignoreCase"/> selects the comparison.
        /// </summary>
        public static string TrimAfter(string value, string marker, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(marker))
            {
                return value;
            }
            int index = value.IndexOf(marker, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            return index < 0 ? value : value.Substring(0, index);
        }

        /// <summary>
        /// The lines of a text, split at "\r\n", "\n" or "\r" (empty lines kept; none for null).
        /// </summary>
        public static string[] SplitLines(this string text)
        {
            if (text == null)
            {
                return new string[0];
            }
            return text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }

        /// <summary>
        /// True if the text looks like an e-mail address (one '@', a local part and a dotted domain, no blanks).
        /// </summary>
        public static bool IsValidEmail(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            return System.Text.RegularExpressions.Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// A 32-bit hash of the text's UTF-8 bytes (FNV-1a) that stays the same across runs and machines,
        /// unlike <see cref="string.GetHashCode"/>.
        /// </summary>
        public static int GetHashCode32(this string text)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (byte b in Encoding.UTF8.GetBytes(text ?? string.Empty))
                {
                    hash ^= b;
                    hash *= 16777619;
                }
                return (int)hash;
            }
        }

        #endregion

        #region Formatting

        /// <summary>
        /// Formats a size given in kilobytes (KB, MB, GB, TB).
        /// </summary>
        public static string FormatKiloByteToString(double kiloBytes)
        {
            string[] units = { "KB", "MB", "GB", "TB" };
            double size = kiloBytes;
            int unit = 0;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString(unit == 0 ? "0" : "0.##", CultureInfo.CurrentCulture) + " " + units[unit];
        }

        /// <summary>
        /// Escapes the characters that are special in XML text and attributes.
        /// </summary>
        public static string XmlEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(value.Length + 16);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&apos;"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns plain text into HTML: special characters escaped and line breaks as &lt;br/&gt;.
        /// </summary>
        public static string StringToHtml(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            string encoded = System.Net.WebUtility.HtmlEncode(value);
            return encoded.Replace("\r\n", "<br/>").Replace("\n", "<br/>").Replace("\r", "<br/>");
        }

        #endregion
    }
}
