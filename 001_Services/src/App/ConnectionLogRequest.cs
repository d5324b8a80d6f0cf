namespace App
{
	using System;

	/// <summary>
	/// A request logged against an entry (log request of the user).
	/// </summary>
	[Serializable]
	public class ConnectionLogRequest : ConnectionEntry
	{
	}
}
