using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Resources
{
	/// <summary>
	/// Fixed fragments looked up by key: the malformed rows the online server may send and their repaired form.
	/// </summary>
	public static class Language
	{
		private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
		{
			{ "invalid_row_empty", "<AttachmentSize></AttachmentSize>" },
			{ "invalid_row_null", "<AttachmentSize>0</AttachmentSize>" },
			{ "invalid_row_date", "0000-00-00T00:00:00" },
			{ "invalid_row_date_short", "0001-01-01T00:00:00" },
		};

		/// <summary>
		/// Returns the text stored under <paramref name="key"/>, or the key itself when there is none.
		/// </summary>
		public static string T(string key)
		{
			string text;
			return key != null && texts.TryGetValue(key, out text) ? text : key;
		}
	}
}
