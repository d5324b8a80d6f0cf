using System;

namespace App
{
	/// <summary>
	/// What the server answered to a remote command: whether it succeeded, its result as JSON, or the error.
	/// </summary>
	[Serializable]
	public class RemoteCommandResult
	{
		/// <summary>Gets or sets the machine the command ran on.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets whether the command succeeded.</summary>
		public bool Success { get; set; }

		/// <summary>Gets or sets the result, as JSON.</summary>
		public string Data { get; set; }

		/// <summary>Gets or sets the error message.</summary>
		public string ErrorMessage { get; set; }
	}
}
