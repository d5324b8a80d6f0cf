using System;

namespace Daldevel.LastPassManagement
{
	/// <summary>
	/// The vault could not be fetched after the log-on.
	/// </summary>
	public class FetchException : Exception
	{
		/// <summary>Initializes a new instance of the <see cref="FetchException"/> class.</summary>
		public FetchException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
