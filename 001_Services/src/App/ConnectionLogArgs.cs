namespace App
{
	using System;

	/// <summary>
	/// Start of an action on an entry written to the connection log (such as an impersonation).
	/// </summary>
	[Serializable]
	public class ConnectionLogArgs : ConnectionEntry
	{
	}
}
