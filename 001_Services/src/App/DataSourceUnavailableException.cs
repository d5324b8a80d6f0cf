using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// The storage of the data source can't be reached.
	/// </summary>
	[Serializable]
	public class DataSourceUnavailableException : DataSourceException
	{
		/// <summary>
		/// Creates the error.
		/// </summary>
		public DataSourceUnavailableException()
			: base("The data source is unavailable.")
		{
		}

		/// <summary>
		/// Creates the error with a message.
		/// </summary>
		public DataSourceUnavailableException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected DataSourceUnavailableException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
