using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// The operation isn't possible while the data source is offline.
	/// </summary>
	[Serializable]
	public class OfflineModeException : DataSourceException
	{
		/// <summary>
		/// Creates the error.
		/// </summary>
		public OfflineModeException()
			: base("This operation is not available in offline mode.")
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected OfflineModeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
