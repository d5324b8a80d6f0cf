using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Builds CSV text (RFC 4180: comma separated, values with commas, quotes or line breaks quoted).
    /// </summary>
    public class CsvWriter
    {
        private readonly List<CsvRow> rows = new List<CsvRow>();
        private string[] headers = new string[0];

        /// <summary>
        /// Sets the header line.
        /// </summary>
        public void SetHeaders(string[] headers)
        {
            this.headers = headers ?? new string[0];
        }

        /// <summary>
        /// Adds a row (it may still be filled after being added).
        /// </summary>
        public void AddRow(CsvRow row)
        {
            if (row != null)
            {
                this.rows.Add(row);
            }
        }

        /// <summary>
        /// The CSV text: the header line, then one line per row, each padded to the widest line.
        /// </summary>
        public override string ToString()
        {
            int width = this.rows.Select(r => r.Values.Length).DefaultIfEmpty(0).Max();
            width = System.Math.Max(width, this.headers.Length);
            StringBuilder sb = new StringBuilder();
            if (this.headers.Length > 0)
            {
                sb.Append(FormatLine(Pad(this.headers, width))).Append("\r\n");
            }
            foreach (CsvRow row in this.rows)
            {
                sb.Append(FormatLine(Pad(row.Values, width))).Append("\r\n");
            }
            return sb.ToString();
        }

        private static string[] Pad(string[] values, int width)
        {
            if (values.Length >= width)
            {
                return values;
            }
            string[] result = new string[width];
            values.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// One CSV line of values (without the line break).
        /// </summary>
        public static string FormatLine(string[] values)
        {
            if (values == null)
            {
                return string.Empty;
            }
            return string.Join(",", values.Select(v => EscapeValue(v, false)));
        }

        /// <summary>
        /// A value as written in CSV: quoted (inner quotes doubled) when it holds a comma, quote or line break, or when <paramref name="alwaysQuote"/>.
        /// </summary>
        public static string EscapeValue(string value, bool alwaysQuote)
        {
            value = value ?? string.Empty;
            if (alwaysQuote || value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 || value.StartsWith(" ") || value.EndsWith(" "))
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
