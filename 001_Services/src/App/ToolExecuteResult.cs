namespace App
{
	/// <summary>
	/// What a session tool produced: whether it succeeded and its output.
	/// </summary>
	public class ToolExecuteResult
	{
		/// <summary>
		/// Initializes a result.
		/// </summary>
		public ToolExecuteResult(bool success, string output)
		{
			Success = success;
			Output = output ?? string.Empty;
		}

		/// <summary>Gets whether the tool succeeded.</summary>
		public bool Success { get; private set; }

		/// <summary>Gets the tool's output.</summary>
		public string Output { get; private set; }
	}
}
