using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Notifies about entries expiring in the next 30 days.
	/// </summary>
	public sealed class SecondConnectionDescriptor : ConnectionDescriptor
	{
		/// <summary>
		/// Initializes the check.
		/// </summary>
		public SecondConnectionDescriptor()
			: base("ExpiringEntry", true)
		{
		}

		/// <summary>Gets whether an entry needs attention.</summary>
		protected override bool NeedsAttention(Connection connection, out string message)
		{
			if (connection.MetaInformation != null && connection.MetaInformation.Expiration.HasValue && !connection.MetaInformation.IsExpired
				&& connection.MetaInformation.Expiration.Value.ToUniversalTime() <= DateTime.UtcNow.AddDays(30))
			{
				message = string.Format("The entry {0} expires on {1:d}.", connection.Name, connection.MetaInformation.Expiration.Value);
				return true;
			}
			message = null;
			return false;
		}
	}
}
