using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// A value of an information entry that can be copied to the clipboard (a serial, a card number...).
	/// </summary>
	public class ClipboardAction
	{
		/// <summary>
		/// Creates an action copying the value read from an entry.
		/// </summary>
		public ClipboardAction(string name, Func<Connection, string> valueReader)
		{
			this.Name = name;
			this.valueReader = valueReader;
		}

		private readonly Func<Connection, string> valueReader;

		/// <summary>
		/// Name of the value, as shown in the menu.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Value copied for the entry.
		/// </summary>
		public string GetValue(Connection connection)
		{
			return connection == null || this.valueReader == null ? null : this.valueReader(connection);
		}

		/// <summary>
		/// True when the entry has a value to copy.
		/// </summary>
		public bool IsAvailable(Connection connection)
		{
			return !string.IsNullOrEmpty(this.GetValue(connection));
		}
	}
}
