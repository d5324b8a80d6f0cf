using System.Data;

namespace App
{
    /// <summary>
    /// A detached copy of a data table (columns and rows) that may keep a link to the table it was copied from.
    /// </summary>
    public class DataTableCopy : DataTable
    {
        /// <summary>
        /// The table this copy was made from, when kept.
        /// </summary>
        public DataTable OriginalDataTable { get; set; }
    }
}
