using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// The file of the entries can't be read.
	/// </summary>
	[Serializable]
	public class DeserializeConnectionFileException : DataSourceException
	{
		/// <summary>
		/// Creates the error with a message and the error met.
		/// </summary>
		public DeserializeConnectionFileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected DeserializeConnectionFileException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
