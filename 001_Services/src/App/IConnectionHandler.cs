using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The entry the session view works on: its state, and connecting or attaching it.
	/// </summary>
	public interface IConnectionHandler
	{
		/// <summary>Gets whether the entry can be opened.</summary>
		bool IsEnabled { get; }

		/// <summary>Gets whether the entry is locked.</summary>
		bool IsLocked { get; }

		/// <summary>Gets whether the entry is read-only.</summary>
		bool IsReadOnly { get; }

		/// <summary>Gets whether the entry is visible.</summary>
		bool IsVisible { get; }

		/// <summary>Gets or sets the entry worked on.</summary>
		Connection ActiveConnection { get; set; }

		/// <summary>Opens the entry worked on.</summary>
		void Connect();

		/// <summary>Takes an opened entry as the one worked on.</summary>
		void Attach(Connection connection);
	}
}
