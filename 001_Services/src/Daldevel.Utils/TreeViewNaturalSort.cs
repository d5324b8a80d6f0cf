using System;
using System.Globalization;

namespace Daldevel.Utils
{
    /// <summary>
    /// Natural order of tree node names: digit runs compare by value ("Server2" before "Server10").
    /// </summary>
    public static class TreeViewNaturalSort
    {
        /// <summary>
        /// Compares two names naturally (case-insensitive, current culture for text).
        /// </summary>
        public static int SortTreeNodes(string a, string b)
        {
            a = a ?? string.Empty;
            b = b ?? string.Empty;
            int i = 0;
            int j = 0;
            CompareInfo compare = CultureInfo.CurrentCulture.CompareInfo;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int startA = i;
                    int startB = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string numberA = a.Substring(startA, i - startA).TrimStart('0');
                    string numberB = b.Substring(startB, j - startB).TrimStart('0');
                    if (numberA.Length != numberB.Length)
                    {
                        return numberA.Length < numberB.Length ? -1 : 1;
                    }
                    int result = string.CompareOrdinal(numberA, numberB);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int startA = i;
                    int startB = j;
                    while (i < a.Length && !char.IsDigit(a[i])) i++;
                    while (j < b.Length && !char.IsDigit(b[j])) j++;
                    int result = compare.Compare(a.Substring(startA, i - startA), b.Substring(startB, j - startB), CompareOptions.IgnoreCase);
                    if (result != 0)
                    {
                        return result;
                    }
                }
            }
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}
