using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Notifies about entries with the same name in the same folder.
	/// </summary>
	public sealed class SixthConnectionDescriptor : ConnectionDescriptor
	{
		/// <summary>
		/// Initializes the check.
		/// </summary>
		public SixthConnectionDescriptor()
			: base("DuplicateName", true)
		{
		}

		/// <summary>Gets whether an entry needs attention.</summary>
		protected override bool NeedsAttention(Connection connection, out string message)
		{
			string folder = connection.GroupMain ?? string.Empty;
			foreach (Connection other in ConnectionService2.AllConnections2 ?? new Connection[0])
			{
				if (other != null && other.ID != connection.ID && other.ConnectionType != ConnectionType.Group && connection.ConnectionType != ConnectionType.Group
					&& string.Equals(other.Name, connection.Name, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(other.GroupMain ?? string.Empty, folder, StringComparison.OrdinalIgnoreCase))
				{
					message = string.Format("The name {0} is used twice in the folder {1}.", connection.Name, folder);
					return true;
				}
			}
			message = null;
			return false;
		}
	}
}
