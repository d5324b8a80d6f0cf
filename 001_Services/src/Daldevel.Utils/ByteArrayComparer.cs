namespace Daldevel.Utils
{
    /// <summary>
    /// Compares byte arrays.
    /// </summary>
    public static class ByteArrayComparer
    {
        /// <summary>
        /// Compares two byte arrays byte by byte (then by length); null sorts first. Returns &lt;0, 0 or &gt;0.
        /// </summary>
        public static int CompareArray(byte[] a, byte[] b)
        {
            if (ReferenceEquals(a, b))
            {
                return 0;
            }
            if (a == null)
            {
                return -1;
            }
            if (b == null)
            {
                return 1;
            }
            int length = a.Length < b.Length ? a.Length : b.Length;
            for (int i = 0; i < length; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i] < b[i] ? -1 : 1;
                }
            }
            return a.Length.CompareTo(b.Length);
        }
    }
}
