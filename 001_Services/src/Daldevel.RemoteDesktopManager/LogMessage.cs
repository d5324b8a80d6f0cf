namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// A message written to the server log.
	/// </summary>
	[Serializable]
	public class LogMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LogMessage"/> class, empty (for the serializers).
		/// </summary>
		public LogMessage()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogMessage"/> class.
		/// </summary>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <param name="category">The category.</param>
		/// <param name="type">The kind of message.</param>
		/// <param name="contextId">The item the message is about.</param>
		public LogMessage(string title, string message, LogMessageCategory category, LogMessageType type, Guid? contextId)
		{
			this.Title = title;
			this.Message = message;
			this.MessageCategory = (int)category;
			this.MessageType = (int)type;
			this.ContextID = contextId;
		}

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
