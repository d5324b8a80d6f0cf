namespace App
{
	/// <summary>
	/// Kind of a log line reported by a transfer client.
	/// </summary>
	public enum LogType
	{
		Debug,
		Info,
		Warning,
		Error
	}
}
