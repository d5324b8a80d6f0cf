using System.Net;

namespace Daldevel.Utils
{
    /// <summary>
    /// HTML and URL encoding.
    /// </summary>
    public static class HtmlUtils
    {
        /// <summary>
        /// Escapes text for HTML (empty for null).
        /// </summary>
        public static string HtmlEncode(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : WebUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Decodes a URL-encoded text ('+' is a space).
        /// </summary>
        public static string UrlDecode(string value)
        {
            return string.IsNullOrEmpty(value) ? value : WebUtility.UrlDecode(value);
        }
    }
}
