using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Notifies about sessions without a host or address.
	/// </summary>
	public sealed class ThirdConnectionDescriptor : ConnectionDescriptor
	{
		/// <summary>
		/// Initializes the check.
		/// </summary>
		public ThirdConnectionDescriptor()
			: base("UnconfiguredSession", true)
		{
		}

		/// <summary>Gets whether an entry needs attention.</summary>
		protected override bool NeedsAttention(Connection connection, out string message)
		{
			ConnectionHandler handler = ConnectionHandlerRegistry.FindHandler(connection);
			if (handler != null && handler.SupportOpen && !handler.IsConfigured(connection))
			{
				message = string.Format("The session {0} has no host.", connection.Name);
				return true;
			}
			message = null;
			return false;
		}
	}
}
