using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// One criterion of a saved search: the entry field holds the value (case-insensitive), or equals it
	/// when <see cref="ExactMatch"/> is set.
	/// </summary>
	public class SearchItemData
	{
		/// <summary>Gets or sets the entry field looked at.</summary>
		public SearchItemType SearchItemType { get; set; }

		/// <summary>Gets or sets the value looked for.</summary>
		public string Value { get; set; }

		/// <summary>Gets or sets whether the field must equal the value.</summary>
		[XmlAttribute]
		public bool ExactMatch { get; set; }

		/// <summary>
		/// True when the entry meets the criterion; false when no handler reads the field.
		/// </summary>
		public bool Matches(Connection connection)
		{
			global::App.ISearchHandler handler = global::App.SavedSearches.FindHandler(SearchItemType);
			if (handler == null || connection == null)
			{
				return false;
			}

			string value = handler.GetValue(connection) ?? string.Empty;
			string wanted = Value ?? string.Empty;
			return ExactMatch
				? string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase)
				: value.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
