namespace App
{
	using System;

	/// <summary>
	/// The server answered for another user than the one that logged on.
	/// </summary>
	[Serializable]
	public class UserMismatchException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UserMismatchException"/> class.
		/// </summary>
		/// <param name="requestedUser">The user that logged on.</param>
		/// <param name="returnedUser">The user the server answered for.</param>
		public UserMismatchException(string requestedUser, string returnedUser)
			: base(string.Format(System.Globalization.CultureInfo.CurrentCulture, "The server answered for the user \"{1}\" instead of \"{0}\".", requestedUser, returnedUser))
		{
			this.RequestedUser = requestedUser;
			this.ReturnedUser = returnedUser;
		}

		/// <summary>Gets the user that logged on.</summary>
		public string RequestedUser { get; private set; }

		/// <summary>Gets the user the server answered for.</summary>
		public string ReturnedUser { get; private set; }
	}
}
