namespace Daldevel.Utils
{
    /// <summary>
    /// Text conventions of the MySQL data sources.
    /// </summary>
    public static class MySqlHelper
    {
        /// <summary>
        /// Separator of the values packed into one column (such as the groups of a log entry).
        /// </summary>
        public const string COLUMN_DELIMITER = "|";

        /// <summary>
        /// The delimiter escaped for a MySQL LIKE pattern (backslash is MySQL's default LIKE escape).
        /// </summary>
        public const string COLUMN_DELIMITER_REPLACEMENT_MYSQL = "\\|";
    }
}
