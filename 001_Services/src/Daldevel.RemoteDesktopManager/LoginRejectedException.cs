namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// The server rejected the login: the data source can't be opened.
	/// </summary>
	[Serializable]
	public class LoginRejectedException : App.DataSourceException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LoginRejectedException"/> class.
		/// </summary>
		public LoginRejectedException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoginRejectedException"/> class with a message.
		/// </summary>
		/// <param name="message">The message.</param>
		public LoginRejectedException(string message)
			: base(message)
		{
		}
	}
}
