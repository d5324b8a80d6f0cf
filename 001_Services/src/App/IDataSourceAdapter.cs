using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The data sources of the program as the host and add-ons see them: the current one, its settings,
	/// the list, look-ups and the private vault of the current data source.
	/// </summary>
	public interface IDataSourceAdapter
	{
		/// <summary>Gets the profile of the current data source.</summary>
		DataSourceProfile Owner { get; }

		/// <summary>Raised when the current data source changed.</summary>
		event EventHandler DataSourceChanged;

		/// <summary>Gets the key of the current data source.</summary>
		string Location { get; }

		/// <summary>Gets the current data source.</summary>
		DataSourceBase Connection { get; }

		/// <summary>Gets the configured data sources.</summary>
		DataSourceBase[] Connections { get; }

		/// <summary>Gets the id of the current data source.</summary>
		string Alias { get; }

		/// <summary>Gets the settings of the current data source.</summary>
		DataSourceSettings Settings { get; }

		/// <summary>Gets or sets whether changes of the data source are not announced.</summary>
		bool IsChangeNotificationDisabled { get; set; }

		/// <summary>Gets whether the current data source is an advanced one.</summary>
		bool CanEdit { get; }

		/// <summary>Gets whether the current data source is read-only.</summary>
		bool IsDefault { get; }

		/// <summary>Gets whether a data source is available.</summary>
		bool IsLoaded { get; }

		/// <summary>Gets whether credentials are loaded in the sessions.</summary>
		bool IsSynchronized { get; }

		/// <summary>Gets the settings of the user on the current data source.</summary>
		DataSourceUserSettings UserSettings { get; }

		/// <summary>Gets whether a data source needs a password.</summary>
		bool CanHandle(DataSourceBase dataSource);

		/// <summary>Creates the data source of the current data source's private vault, or null when it is local.</summary>
		DataSourceBase ResolveConnection();

		/// <summary>Finds a data source by id.</summary>
		DataSourceBase FindConnectionById(Guid id);

		/// <summary>Finds a data source by its key (id or database id).</summary>
		DataSourceBase FindConnectionByName(string key);

		/// <summary>Gets whether a data source answers.</summary>
		bool Contains(DataSourceBase dataSource);

		/// <summary>Saves the settings of the user.</summary>
		void Load();

		/// <summary>Loads the current data source again.</summary>
		void Save();

		/// <summary>Counts a refresh (users' rights are read again after many).</summary>
		void Clear();
	}
}
