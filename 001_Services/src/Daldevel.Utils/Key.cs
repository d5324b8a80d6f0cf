namespace Daldevel.Utils
{
    /// <summary>
    /// Characters used when composing texts.
    /// </summary>
    public static class Key
    {
        /// <summary>A single space.</summary>
        public const string SpaceString = " ";
    }
}
