namespace App
{
	/// <summary>
	/// A node of the tree of entry types the program offers; every handler and descriptor is one.
	/// </summary>
	public abstract class ConnectionNode
	{
	}
}
