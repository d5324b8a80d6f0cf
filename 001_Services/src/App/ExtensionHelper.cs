using System;

namespace App
{
    /// <summary>
    /// Values shared by the data source extensions.
    /// </summary>
    public static class ExtensionHelper
    {
        /// <summary>
        /// ID of the repository (vault) the current data source works in; <see cref="Guid.Empty"/> for the default one.
        /// </summary>
        public static Guid RepositoryId { get; set; }
    }
}
