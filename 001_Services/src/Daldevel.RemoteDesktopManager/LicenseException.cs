namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// The licence of the data source or of the user does not allow the operation.
	/// </summary>
	[Serializable]
	public class LicenseException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseException"/> class.
		/// </summary>
		public LicenseException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseException"/> class with a message.
		/// </summary>
		/// <param name="message">The message.</param>
		public LicenseException(string message)
			: base(message)
		{
		}
	}
}
