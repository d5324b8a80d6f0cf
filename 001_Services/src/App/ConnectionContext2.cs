using System;

namespace App
{
	/// <summary>
	/// The data source a security provider encrypts or decrypts for, known by its identifier.
	/// </summary>
	public interface ConnectionContext2
	{
		/// <summary>Gets the identifier of the data source.</summary>
		Guid ID { get; }
	}
}
