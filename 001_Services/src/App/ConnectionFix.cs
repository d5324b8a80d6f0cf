using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// One step of the upgrade of a data source's entries to a newer data version. The base step (version 0)
	/// changes nothing.
	/// </summary>
	public class ConnectionFix
	{
		/// <summary>
		/// Upgrades entries; returns whether one was changed.
		/// </summary>
		public virtual bool Fix(Connection[] connections)
		{
			if (connections == null)
			{
				return false;
			}
			bool changed = false;
			foreach (Connection connection in connections)
			{
				if (connection != null)
				{
					changed |= Fix(connection);
				}
			}
			return changed;
		}

		/// <summary>
		/// Upgrades one entry; returns whether it was changed.
		/// </summary>
		public virtual bool Fix(Connection connection)
		{
			return false;
		}
	}
}
