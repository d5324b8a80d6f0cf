using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Answer to the question of the conversion to a terminal entry.
	/// </summary>
	public class DaldevelTerminalDialogResult
	{
		/// <summary>
		/// True when the user cancelled.
		/// </summary>
		public bool Canceled { get; set; }

		/// <summary>
		/// Kind of terminal entry chosen.
		/// </summary>
		public BatchActionDaldevelTerminalConnectionType TargetType { get; set; }
	}
}
