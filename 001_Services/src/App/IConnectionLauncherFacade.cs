namespace App
{
	/// <summary>
	/// Types keys and text into the session of an entry, as offered to add-ons.
	/// </summary>
	public interface IConnectionLauncherFacade
	{
		/// <summary>Gets the title of the facade.</summary>
		string Title { get; }

		/// <summary>Sends a keyboard shortcut.</summary>
		void Launch(string shortcut);

		/// <summary>Types a text into the session of an entry.</summary>
		void Launch(string text, int delay, int interval, Daldevel.RemoteDesktopManager.Business.Connection connection, bool force);

		/// <summary>Ends the typing (sends Enter).</summary>
		void Close();
	}
}
