using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Notifies about entries whose add-on is not installed.
	/// </summary>
	public sealed class FourthConnectionDescriptor : ConnectionDescriptor
	{
		/// <summary>
		/// Initializes the check.
		/// </summary>
		public FourthConnectionDescriptor()
			: base("MissingAddOn", false)
		{
		}

		/// <summary>Gets whether an entry needs attention.</summary>
		protected override bool NeedsAttention(Connection connection, out string message)
		{
			if (AddOnRegistry2.IsMissingAddOn(connection))
			{
				message = string.Format("The entry {0} needs an add-on that is not installed.", connection.Name);
				return true;
			}
			message = null;
			return false;
		}
	}
}
