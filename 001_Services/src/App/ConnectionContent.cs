namespace App
{
	/// <summary>
	/// The lists of entries the views show.
	/// </summary>
	public enum ConnectionContent
	{
		/// <summary>The navigation tree.</summary>
		ConnectionTree,

		/// <summary>The favorites.</summary>
		FavoritesConnections,

		/// <summary>The recent entries.</summary>
		RecentConnections,

		/// <summary>The recently used entries.</summary>
		RecentlyUsedConnections,

		/// <summary>The search results.</summary>
		SearchResults,

		/// <summary>The entries shown in tabs.</summary>
		TabContents,

		/// <summary>The opened sessions.</summary>
		OpenedConnections,

		/// <summary>The computers.</summary>
		Computers,

		/// <summary>The Active Directory computers.</summary>
		ADComputers,

		/// <summary>The Active Directory groups.</summary>
		ADGroups,

		/// <summary>The administration tools.</summary>
		AdminTools,

		/// <summary>The computers of Active Directory groups.</summary>
		ADGroupsComputers,

		/// <summary>The LastPass folders.</summary>
		LastPassFolders,

		/// <summary>The users of Active Directory groups.</summary>
		ADGroupsUsers,

		/// <summary>The macOS administration tools.</summary>
		MacAdminTools,

		/// <summary>The credentials.</summary>
		Credentials,

		/// <summary>The Active Directory users.</summary>
		ADUsers,

		/// <summary>The Azure computers.</summary>
		AzureComputers,

		/// <summary>The credential traffic (synchronized entries).</summary>
		CredentialsTraffic
	}
}
