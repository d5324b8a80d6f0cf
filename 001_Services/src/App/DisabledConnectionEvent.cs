using System;

namespace App
{
	/// <summary>
	/// A connection log entry for an entry whose logging is turned off: the logs skip it.
	/// </summary>
	[Serializable]
	public class DisabledConnectionEvent : ConnectionEntry
	{
	}
}
