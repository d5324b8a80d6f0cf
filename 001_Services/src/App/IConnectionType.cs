namespace App
{
	/// <summary>
	/// A named way of looking at entries (a filter, a lookup ...).
	/// </summary>
	public interface IConnectionType
	{
	}
}
