using System;

namespace App
{
	/// <summary>
	/// A remote command as sent to the server: its verb and its value as JSON.
	/// </summary>
	[Serializable]
	public class RemoteCommandInput
	{
		/// <summary>Gets or sets the command (sub verb).</summary>
		public string SubVerb { get; set; }

		/// <summary>Gets or sets the value of the command, as JSON.</summary>
		public string Value { get; set; }
	}
}
