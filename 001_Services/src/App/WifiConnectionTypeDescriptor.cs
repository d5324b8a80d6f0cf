using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Wi-Fi data entry type.
	/// </summary>
	public sealed class WifiConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public WifiConnectionTypeDescriptor()
			: base(DataEntryConnectionType.Wifi, string.Empty, "Wi-Fi")
		{
			AddField("Network", c => c.DataEntry.Host);
		}
	}
}
