namespace App
{
	/// <summary>
	/// Whether the host of an entry answered.
	/// </summary>
	public enum ConnectionIsAvailable
	{
		/// <summary>The host is not checked.</summary>
		None,

		/// <summary>The check has not finished or could not be done.</summary>
		Unknown,

		/// <summary>The host answered.</summary>
		True,

		/// <summary>The host did not answer.</summary>
		False
	}
}
