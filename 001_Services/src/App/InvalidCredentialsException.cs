namespace App
{
	using System;

	/// <summary>
	/// The user name or the password given to the data source is wrong.
	/// </summary>
	[Serializable]
	public class InvalidCredentialsException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidCredentialsException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public InvalidCredentialsException(string message)
			: base(message)
		{
		}
	}
}
