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
		/// Reads the private key of a session: its saved content, else its file; null (the error logged) when it can't be read.
		/// </summary>
		/// <param name="fileName">The key file.</param>
		/// <param name="data">The key content (OpenSSH or PEM text).</param>
		/// <param name="passPhrase">The pass phrase of an encrypted key.</param>
		/// <returns>The key, or null.</returns>
		public static Rebex.Net.SshPrivateKey LoadPrivateKey(string fileName, string data, string passPhrase)
		{
			try
			{
				return string.IsNullOrEmpty(data) ? new Rebex.Net.SshPrivateKey(fileName, passPhrase) : new Rebex.Net.SshPrivateKey(System.Text.Encoding.UTF8.GetBytes(data), passPhrase);
			}
			catch (System.Exception ex)
			{
				Diagnostics2.DebugLogger.LogError(ex);
				return null;
			}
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
