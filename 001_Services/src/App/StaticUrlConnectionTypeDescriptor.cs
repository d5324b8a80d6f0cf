using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Web Link data entry type.
	/// </summary>
	public sealed class StaticUrlConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public StaticUrlConnectionTypeDescriptor()
			: base(DataEntryConnectionType.StaticUrl, string.Empty, "Web Link")
		{
			AddField("Url", c => c.DataEntry.Url);
		}
	}
}
