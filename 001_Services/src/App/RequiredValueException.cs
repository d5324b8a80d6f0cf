using System;
using System.Runtime.Serialization;

namespace App
{
	/// <summary>
	/// A value needed by the operation is missing.
	/// </summary>
	[Serializable]
	public class RequiredValueException : Exception
	{
		/// <summary>
		/// Creates the error with a message.
		/// </summary>
		public RequiredValueException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected RequiredValueException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
