using System;

namespace App
{
	/// <summary>
	/// An entry of a data source's session, as kept in the offline cache.
	/// </summary>
	public interface IConnectionEntry
	{
		/// <summary>Gets the identifier of the entry.</summary>
		Guid ID { get; }

		/// <summary>Gets the name of the entry.</summary>
		string Name { get; }
	}
}
