namespace Daldevel.Protocols
{
	/// <summary>
	/// Result of a file transfer client operation.
	/// </summary>
	public enum CompletionCode
	{
		Success = 0,
		CCCancel = 1,
		CCSuccess = Success
	}
}
