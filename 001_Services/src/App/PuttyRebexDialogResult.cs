using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Answer to the question of the conversion to PuTTY.
	/// </summary>
	public class PuttyRebexDialogResult
	{
		/// <summary>
		/// True when the user cancelled.
		/// </summary>
		public bool Canceled { get; set; }

		/// <summary>
		/// Protocol chosen.
		/// </summary>
		public BatchActionPuttyRebexConnectionType TargetType { get; set; }
	}
}
