using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace App
{
	/// <summary>
	/// The program's table of texts, looked up by id. The texts are kept in the data file
	/// <c>StringTable.txt</c> shipped inside the assembly: one entry per line, the id, a tab, then the text
	/// with <c>\n</c>, <c>\r</c>, <c>\t</c> and <c>\\</c> escaped.
	/// </summary>
	public static class StringTable
	{
		#region Fields

		/// <summary>
		/// Name of the manifest resource holding the table.
		/// </summary>
		private const string ResourceName = "StringTable.txt";

		private static readonly Lazy<Dictionary<int, string>> table =
			new Lazy<Dictionary<int, string>>(Load, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the text stored under the given id.
		/// </summary>
		/// <param name="id">The id of the text.</param>
		/// <returns>The text.</returns>
		/// <exception cref="KeyNotFoundException">The id is not in the table.</exception>
		public static string DecodeString(int id)
		{
			string text;
			if (table.Value.TryGetValue(id, out text))
			{
				return text;
			}

			throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture, "The string table has no text with the id {0}.", id));
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Reads the embedded table into a dictionary.
		/// </summary>
		private static Dictionary<int, string> Load()
		{
			var result = new Dictionary<int, string>();
			var assembly = typeof(StringTable).Assembly;
			using (var stream = assembly.GetManifestResourceStream(ResourceName))
			{
				if (stream == null)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The resource {0} is missing from {1}.", ResourceName, assembly.GetName().Name));
				}

				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					string line;
					var lineNumber = 0;
					while ((line = reader.ReadLine()) != null)
					{
						lineNumber++;
						if (line.Length == 0)
						{
							continue;
						}

						var tab = line.IndexOf('\t');
						int id;
						if (tab <= 0 || !int.TryParse(line.Substring(0, tab), NumberStyles.None, CultureInfo.InvariantCulture, out id))
						{
							throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "{0}, line {1}: expected an id, a tab and a text.", ResourceName, lineNumber));
						}

						result[id] = Unescape(line.Substring(tab + 1));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Turns the escapes <c>\n</c>, <c>\r</c>, <c>\t</c> and <c>\\</c> back into their characters.
		/// </summary>
		private static string Unescape(string text)
		{
			if (text.IndexOf('\\') < 0)
			{
				return text;
			}

			var builder = new StringBuilder(text.Length);
			for (var i = 0; i < text.Length; i++)
			{
				var c = text[i];
				if (c != '\\' || i + 1 == text.Length)
				{
					builder.Append(c);
					continue;
				}

				var next = text[++i];
				switch (next)
				{
					case 'n':
						builder.Append('\n');
						break;
					case 'r':
						builder.Append('\r');
						break;
					case 't':
						builder.Append('\t');
						break;
					case '\\':
						builder.Append('\\');
						break;
					default:
						builder.Append('\\').Append(next);
						break;
				}
			}

			return builder.ToString();
		}

		#endregion
	}
}
