using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// How entries found in a file or a path are prepared for import.
	/// </summary>
	public class SearchOptions
	{
		/// <summary>
		/// Saves the prepared entries in the current data source.
		/// </summary>
		public bool AutomaticallySaveToDataSource { get; set; } = true;

		/// <summary>
		/// What to do with entries already in the data source.
		/// </summary>
		public DuplicateAction DuplicationAction { get; set; } = DuplicateAction.Duplicate;

		/// <summary>
		/// What to do with entries the user may not add.
		/// </summary>
		public MissingRightsAction MissingRightsAction { get; set; }
	}
}
