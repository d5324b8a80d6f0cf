namespace App
{
	/// <summary>
	/// A family of entry types whose handlers or descriptors are listed without their own type.
	/// </summary>
	public interface IConnectionTypeSync
	{
		/// <summary>Gets the handlers or descriptors of the family.</summary>
		ApplicationGroup[] ToolConnections { get; }
	}
}
