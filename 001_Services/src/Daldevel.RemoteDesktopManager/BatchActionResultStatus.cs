namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Outcome of a batch action on one entry.
	/// </summary>
	public enum BatchActionResultStatus
	{
		/// <summary>Nothing was done.</summary>
		None = 0,
		/// <summary>The action was not completed (cancelled).</summary>
		Pending,
		/// <summary>The action was done.</summary>
		Ok,
		/// <summary>The action was done.</summary>
		Success,
		/// <summary>The action ran and failed on the entry.</summary>
		Error,
		/// <summary>The action could not run on the entry.</summary>
		Failed
	}
}
