using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// The VPN type of an add-on: opening and closing go to the add-on, with the entry's add-on parameters.
	/// </summary>
	public sealed class AddOnHandler : AddOnConnection
	{
		/// <summary>
		/// Initializes the VPN type of an add-on.
		/// </summary>
		public AddOnHandler(IVPNAddOn addOn)
			: base(addOn)
		{
		}

		/// <summary>Creates the client that hands the VPN to the add-on.</summary>
		public override VpnClient GetVPNClient()
		{
			return new Client(this);
		}

		private sealed class Client : VpnClient
		{
			private readonly AddOnHandler owner;

			public Client(AddOnHandler owner)
				: base(owner.Application, owner.ApplicationSubType, null, null)
			{
				this.owner = owner;
			}

			public override OpenResult2 Open(Connection connection)
			{
				if (connection == null)
				{
					return null;
				}
				OpenResult2 result = owner.AddOn.Open(connection.AddOn == null ? null : connection.AddOn.Properties);
				if (result != null)
				{
					result.VPNConnection = connection;
					result.Owner = connection;
				}
				return result;
			}

			public override bool DisconnectVPN(string vpnName, Connection connection)
			{
				return owner.AddOn.Close(vpnName, connection == null || connection.AddOn == null ? null : connection.AddOn.Properties);
			}
		}
	}
}
