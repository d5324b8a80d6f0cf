using System.Collections.Generic;
using System.Data;

namespace App
{
    /// <summary>
    /// Enumerates data table rows as a typed sequence.
    /// </summary>
    public static class DataTableEnumerator
    {
        /// <summary>
        /// The rows of a table (none for null).
        /// </summary>
        public static IEnumerable<DataRow> GetRows(DataTable table)
        {
            if (table == null)
            {
                yield break;
            }
            foreach (DataRow row in table.Rows)
            {
                yield return row;
            }
        }
    }
}
