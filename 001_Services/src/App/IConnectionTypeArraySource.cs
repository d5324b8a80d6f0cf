namespace App
{
	/// <summary>
	/// A family of synchronization types that lists its synchronizers.
	/// </summary>
	public interface IConnectionTypeArraySource
	{
		/// <summary>Gets the synchronizers of the family.</summary>
		Synchronizer[] ConnectionTypes { get; }
	}
}
