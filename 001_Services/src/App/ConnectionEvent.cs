using System;

namespace App
{
	/// <summary>
	/// An event of an entry, run before or after its session: what it does and its settings.
	/// </summary>
	[Serializable]
	public class ConnectionEvent
	{
		/// <summary>Gets or sets what the event does.</summary>
		public ConnectionEventType EventType { get; set; }

		/// <summary>Gets or sets the command line run.</summary>
		public string CommandLine { get; set; }

		/// <summary>Gets or sets the script file run.</summary>
		public string ScriptFileName { get; set; }

		/// <summary>Gets or sets whether the program's folder is the working folder.</summary>
		public bool UseDefaultWorkingDirectory { get; set; }

		/// <summary>Gets or sets whether the session waits for the command to end.</summary>
		public bool WaitForExit { get; set; }

		/// <summary>Gets or sets the seconds to wait for the command (0 for no limit).</summary>
		public int Timeout { get; set; }

		/// <summary>Gets or sets whether the command's window pauses at its end.</summary>
		public bool Pause { get; set; }

		/// <summary>Gets or sets the message shown.</summary>
		public string PromptMessage { get; set; }

		/// <summary>Gets or sets the macro entry run.</summary>
		public string MacroScriptConnectionID { get; set; }

		/// <summary>Gets or sets the (encrypted) text copied to the clipboard.</summary>
		public string CopyToClipboard { get; set; }

		/// <summary>Copies the event.</summary>
		internal ConnectionEvent MemberwiseCloneEvent()
		{
			return (ConnectionEvent)MemberwiseClone();
		}
	}
}
