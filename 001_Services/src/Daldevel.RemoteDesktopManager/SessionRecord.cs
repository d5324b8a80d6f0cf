namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// An opened session kept to rebuild a play list: its entry, its position and how it was opened.
	/// </summary>
	[Serializable]
	public class SessionRecord
	{
		/// <summary>Gets or sets the entry.</summary>
		public Connection Connection { get; set; }

		/// <summary>Gets or sets the position of the session.</summary>
		public int Index { get; set; }

		/// <summary>Gets or sets how the session was opened.</summary>
		public OpenConnectionMode OpenConnectionMode { get; set; }
	}
}
