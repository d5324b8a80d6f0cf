namespace App
{
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Typing into remote sessions.
	/// </summary>
	public static class RemoteSessions
	{
		/// <summary>
		/// Tells whether an entry opens a terminal, into which text is typed as text rather than as keystrokes.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when it does.</returns>
		public static bool IsTerminalCompatible(Connection connection)
		{
			return AuditConstants.IsMasterTerminal(connection, true);
		}

		/// <summary>
		/// Types lines of text into the terminal session of an entry (pasted into the terminal).
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="lines">The lines.</param>
		/// <returns><c>true</c> when the text was sent.</returns>
		public static bool TypeString(Connection connection, string[] lines)
		{
			if (!IsTerminalCompatible(connection) || lines == null || lines.Length == 0)
			{
				return false;
			}

			Diagnostics2.Dialogs.RunOnUiThread(() => ConnectionConverters.StartPaste(connection, lines, 0));
			return true;
		}
	}
}
