namespace App
{
	/// <summary>
	/// What an event of an entry does.
	/// </summary>
	public enum ConnectionEventType
	{
		/// <summary>Nothing.</summary>
		None,

		/// <summary>Runs a command line.</summary>
		ExecuteExternalCommandlet,

		/// <summary>Runs a script file.</summary>
		ExecuteExternalScript,

		/// <summary>Shows a message.</summary>
		PromptMessage,

		/// <summary>Runs a macro entry.</summary>
		MacroScript,

		/// <summary>Copies a text to the clipboard.</summary>
		CopyToClipboard
	}
}
