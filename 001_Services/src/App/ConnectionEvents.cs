using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The events of an entry: what runs before and after its session, the typing macro, the prompts and the
	/// Wake-on-LAN settings.
	/// </summary>
	[Serializable]
	public class ConnectionEvents
	{
		/// <summary>Initializes the events with their defaults.</summary>
		public ConnectionEvents()
		{
			BeforeConnectionEvent = new ConnectionEvent();
			AfterConnectionEvent = new ConnectionEvent();
			BeforeConnectionWOLRetryCount = 3;
			BeforeConnectionWOLPortScanTimeout = 5;
			AfterConnectionTypingMacroDelayValue = 100;
			AfterConnectionTypingMacroCommandDelayValue = 500;
		}

		#region Before

		/// <summary>Gets or sets the event run before the session.</summary>
		public ConnectionEvent BeforeConnectionEvent { get; set; }

		/// <summary>Gets or sets the message shown before the session.</summary>
		public string BeforeConnectionPromptMessage { get; set; }

		/// <summary>Gets or sets the code the user must type before the session.</summary>
		public string BeforeConnectionPassCode { get; set; }

		/// <summary>Gets or sets whether the message is shown after the other checks.</summary>
		public bool BeforeConnectionPromptMessageLate { get; set; }

		/// <summary>Gets or sets when the machine is woken before the session.</summary>
		public BeforeConnectionPowerOnMode BeforeConnectionPowerOnMode { get; set; }

		/// <summary>Gets or sets how many times the port is tried after waking the machine.</summary>
		public int BeforeConnectionWOLRetryCount { get; set; }

		/// <summary>Gets or sets the seconds each port try waits.</summary>
		public int BeforeConnectionWOLPortScanTimeout { get; set; }

		/// <summary>Gets or sets whether the user is warned when the entry is already opened.</summary>
		public bool WarnIfAlreadyOpened { get; set; }

		/// <summary>Gets or sets whether a comment is asked when the session opens.</summary>
		public bool OpenCommentPrompt { get; set; }

		/// <summary>Gets or sets whether that comment is required.</summary>
		public bool OpenCommentIsRequired { get; set; }

		/// <summary>Gets or sets whether a comment is asked when the session closes.</summary>
		public bool CloseCommentPrompt { get; set; }

		#endregion

		#region After

		/// <summary>Gets or sets the event run after the session opened.</summary>
		public ConnectionEvent AfterConnectionEvent { get; set; }

		/// <summary>Gets or sets how the typing macro runs.</summary>
		public AfterConnectionMacroMode AfterConnectionMode { get; set; }

		/// <summary>Gets or sets whether the typing macro runs.</summary>
		public bool AfterConnectionTypingMacroEnabled { get; set; }

		/// <summary>Gets or sets the text typed.</summary>
		public string AfterConnectionTypingMacro { get; set; }

		/// <summary>Gets or sets the macro entry run instead.</summary>
		public string AfterConnectionTypingMacroID { get; set; }

		/// <summary>Gets or sets the password the macro may type.</summary>
		public string AfterConnectionTypingMacroPassword { get; set; }

		/// <summary>Gets or sets the seconds before the macro starts.</summary>
		public int AfterConnectionTypingMacroInitialDelay { get; set; }

		/// <summary>Gets or sets the milliseconds between two keys.</summary>
		public int AfterConnectionTypingMacroDelayValue { get; set; }

		/// <summary>Gets or sets the milliseconds between two commands.</summary>
		public int AfterConnectionTypingMacroCommandDelayValue { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Gets the event run before the session (one of type None when none is set); the message may be included.
		/// </summary>
		public ConnectionEvent GetBeforeConnectionEvent(bool includePrompt)
		{
			if (BeforeConnectionEvent == null || BeforeConnectionEvent.EventType == ConnectionEventType.None)
			{
				if (includePrompt && !string.IsNullOrEmpty(BeforeConnectionPromptMessage))
				{
					return new ConnectionEvent { EventType = ConnectionEventType.PromptMessage, PromptMessage = BeforeConnectionPromptMessage };
				}
				return BeforeConnectionEvent ?? new ConnectionEvent();
			}
			return BeforeConnectionEvent;
		}

		/// <summary>Gets the event run after the session opened (null when none is set).</summary>
		public ConnectionEvent GetAfterConnectionEvent()
		{
			if (AfterConnectionEvent == null || AfterConnectionEvent.EventType == ConnectionEventType.None)
			{
				return null;
			}
			return AfterConnectionEvent;
		}

		/// <summary>Copies the events.</summary>
		internal ConnectionEvents Clone()
		{
			ConnectionEvents copy = (ConnectionEvents)MemberwiseClone();
			copy.BeforeConnectionEvent = BeforeConnectionEvent == null ? null : BeforeConnectionEvent.MemberwiseCloneEvent();
			copy.AfterConnectionEvent = AfterConnectionEvent == null ? null : AfterConnectionEvent.MemberwiseCloneEvent();
			return copy;
		}

		#endregion
	}
}
