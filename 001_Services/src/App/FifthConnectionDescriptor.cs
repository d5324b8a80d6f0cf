using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Notifies about entries of a type this program can't handle.
	/// </summary>
	public sealed class FifthConnectionDescriptor : ConnectionDescriptor
	{
		/// <summary>
		/// Initializes the check.
		/// </summary>
		public FifthConnectionDescriptor()
			: base("UnsupportedType", true)
		{
		}

		/// <summary>Gets whether an entry needs attention.</summary>
		protected override bool NeedsAttention(Connection connection, out string message)
		{
			if (connection.ConnectionType != ConnectionType.Group && !ConnectionHandlerRegistry.IsSupported(connection))
			{
				message = string.Format("The type of the entry {0} is not supported.", connection.Name);
				return true;
			}
			message = null;
			return false;
		}
	}
}
