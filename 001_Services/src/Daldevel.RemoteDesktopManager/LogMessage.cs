namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// A message written to the server log.
	/// </summary>
	[Serializable]
	public class LogMessage
	{
		/// <summary>Gets or sets the title.</summary>
		public string Title { get; set; }

		/// <summary>Gets or sets the message.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets the category.</summary>
		public int MessageCategory { get; set; }

		/// <summary>Gets or sets the kind of message.</summary>
		public int MessageType { get; set; }

		/// <summary>Gets or sets the item the message is about.</summary>
		public Guid? ContextID { get; set; }
	}
}
