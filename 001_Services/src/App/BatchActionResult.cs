using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Outcome of a batch action on one entry.
	/// </summary>
	public class BatchActionResult
	{
		/// <summary>
		/// Id of the entry the action ran on.
		/// </summary>
		public Guid ConnectionId { get; set; }

		/// <summary>
		/// How the action ended.
		/// </summary>
		public BatchActionResultStatus Status { get; set; }

		/// <summary>
		/// Why the action failed, or what it returned; null when there is nothing to say.
		/// </summary>
		public string Message { get; set; }
	}
}
