namespace App
{
	using System;

	/// <summary>
	/// A request for the details of an entry, written to the connection log.
	/// </summary>
	[Serializable]
	public class ConnectionDetailLogRequest : ConnectionEntry
	{
	}
}
