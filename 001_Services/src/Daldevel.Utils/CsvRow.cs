using System.Collections.Generic;

namespace Daldevel.Utils
{
    /// <summary>
    /// A row of a <see cref="CsvWriter"/>; it grows when a value is set past its end.
    /// </summary>
    public class CsvRow
    {
        private readonly List<string> values;

        /// <summary>
        /// Creates a row of <paramref name="columnCount"/> empty values.
        /// </summary>
        public CsvRow(int columnCount)
        {
            this.values = new List<string>(new string[columnCount < 0 ? 0 : columnCount]);
        }

        /// <summary>
        /// The values of the row.
        /// </summary>
        public string[] Values
        {
            get { return this.values.ToArray(); }
        }

        /// <summary>
        /// Sets the value of a column.
        /// </summary>
        public void SetValue(int index, string value)
        {
            if (index < 0)
            {
                return;
            }
            while (this.values.Count <= index)
            {
                this.values.Add(null);
            }
            this.values[index] = value;
        }
    }
}
