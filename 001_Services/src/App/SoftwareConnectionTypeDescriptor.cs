using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Software License data entry type.
	/// </summary>
	public sealed class SoftwareConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public SoftwareConnectionTypeDescriptor()
			: base(DataEntryConnectionType.Software, string.Empty, "Software License")
		{
			AddField("Software", c => c.DataEntry.Software);
			AddField("Version", c => c.DataEntry.SoftwareVersion);
			AddField("Registered To", c => c.DataEntry.SoftwareUserName);
			AddField("Serial", c => c.DataEntry.SoftwareSerials);
			AddField("Download", c => c.DataEntry.DownloadUrl);
		}
	}
}
