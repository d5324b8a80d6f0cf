using System;

namespace App
{
	/// <summary>
	/// A data source or server can't be used now (maintenance, unreachable).
	/// </summary>
	[Serializable]
	public class MaintenanceException : Exception
	{
		/// <summary>Creates the exception.</summary>
		public MaintenanceException()
		{
		}

		/// <summary>Creates the exception with a message.</summary>
		public MaintenanceException(string message)
			: base(message)
		{
		}

		/// <summary>Creates the exception with a message and its cause.</summary>
		public MaintenanceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
