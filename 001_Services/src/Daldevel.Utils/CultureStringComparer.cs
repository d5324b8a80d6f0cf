using System.Globalization;

namespace Daldevel.Utils
{
    /// <summary>
    /// Compares texts the way the user's culture sorts them.
    /// </summary>
    public static class CultureStringComparer
    {
        /// <summary>
        /// Case-insensitive comparison in the current culture.
        /// </summary>
        public static int Compare(string a, string b)
        {
            return CultureInfo.CurrentCulture.CompareInfo.Compare(a ?? string.Empty, b ?? string.Empty, CompareOptions.IgnoreCase);
        }
    }
}
