using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Web Link data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor2 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor2()
			: base(DataEntryConnectionType.StaticUrl, string.Empty, "Web Link")
		{
			AddField("Url", c => c.DataEntry.Url);
		}
	}
}
