using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Notifies about expired entries.
	/// </summary>
	public sealed class FirstConnectionDescriptor : ConnectionDescriptor
	{
		/// <summary>
		/// Initializes the check.
		/// </summary>
		public FirstConnectionDescriptor()
			: base("ExpiredEntry", true)
		{
		}

		/// <summary>Gets whether an entry needs attention.</summary>
		protected override bool NeedsAttention(Connection connection, out string message)
		{
			if (connection.MetaInformation != null && connection.MetaInformation.IsExpired)
			{
				message = string.Format("The entry {0} has expired.", connection.Name);
				return true;
			}
			message = null;
			return false;
		}
	}
}
