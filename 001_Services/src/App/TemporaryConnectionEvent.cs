using System;

namespace App
{
	/// <summary>
	/// A connection log entry for a temporary entry (a quick connect not saved): the server logs skip it.
	/// </summary>
	[Serializable]
	public class TemporaryConnectionEvent : ConnectionEntry
	{
	}
}
