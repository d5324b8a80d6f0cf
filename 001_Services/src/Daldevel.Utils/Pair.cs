namespace Daldevel.Utils
{
    /// <summary>
    /// A key and its value.
    /// </summary>
    public class Pair<TKey, TValue>
    {
        /// <summary>
        /// Creates a pair.
        /// </summary>
        public Pair(TKey key, TValue value)
        {
            this.Key = key;
            this.Value = value;
        }

        /// <summary>
        /// The key.
        /// </summary>
        public TKey Key { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        public TValue Value { get; set; }

        /// <summary>
        /// "key=value".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}={1}", this.Key, this.Value);
        }
    }
}
