namespace App
{
	/// <summary>
	/// Formats of the trace lines of the outside vaults.
	/// </summary>
	public static class LogMessageProvider
	{
		/// <summary>A PasswordBox trace line: library, method and message.</summary>
		public const string Passwordbox = "{0}.{1}: {2}";
	}
}
