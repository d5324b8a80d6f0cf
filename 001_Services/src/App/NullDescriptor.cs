using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// No backup: nothing is kept.
	/// </summary>
	public class NullDescriptor : BackupDescriptor
	{
		/// <summary>Gets the kind of backup.</summary>
		public override BackupConnectionType BackupConnectionType
		{
			get { return BackupConnectionType.None; }
		}
	}
}
