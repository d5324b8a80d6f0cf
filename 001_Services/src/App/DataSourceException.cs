using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// Error of a data source: its storage can't be used.
	/// </summary>
	[Serializable]
	public class DataSourceException : Exception
	{
		/// <summary>
		/// Creates the error with the default message.
		/// </summary>
		public DataSourceException()
			: base("The data source can't be used.")
		{
		}

		/// <summary>
		/// Creates the error with a message.
		/// </summary>
		public DataSourceException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates the error from the error met.
		/// </summary>
		public DataSourceException(Exception innerException)
			: base(innerException == null ? "The data source can't be used." : innerException.Message, innerException)
		{
		}

		/// <summary>
		/// Creates the error with a message and the error met.
		/// </summary>
		public DataSourceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected DataSourceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
