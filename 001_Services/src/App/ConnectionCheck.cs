using System;

namespace App
{
	/// <summary>
	/// A pending check of whether the host of an entry answers, and its result.
	/// </summary>
	public class ConnectionCheck
	{
		/// <summary>
		/// Initializes a check of an entry.
		/// </summary>
		public ConnectionCheck(Guid id, PingConnection parameters)
		{
			ID = id;
			Parameters = parameters;
			ConnectionIsAvailable = ConnectionIsAvailable.Unknown;
		}

		/// <summary>Gets the identifier of the entry.</summary>
		public Guid ID { get; private set; }

		/// <summary>Gets what to check.</summary>
		public PingConnection Parameters { get; private set; }

		/// <summary>Gets or sets the result.</summary>
		public ConnectionIsAvailable ConnectionIsAvailable { get; set; }
	}
}
