namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Through what remote commands run on an entry's machine.
	/// </summary>
	public enum RemoteCommandMode
	{
		/// <summary>The setting of the data source, else of the program.</summary>
		Default = 0,

		/// <summary>This program runs them itself.</summary>
		RemoteDesktopManager = 1,

		/// <summary>The data source's server runs them.</summary>
		DataSource = 2,

		/// <summary>A proxy entry runs them.</summary>
		ProxyConnection = 3
	}
}
