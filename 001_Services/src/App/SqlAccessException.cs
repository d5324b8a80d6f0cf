using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// The database refused the access (login or rights).
	/// </summary>
	[Serializable]
	public class SqlAccessException : DataSourceException
	{
		/// <summary>
		/// Creates the error with a message.
		/// </summary>
		public SqlAccessException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected SqlAccessException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
