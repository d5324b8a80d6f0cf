namespace App
{
	/// <summary>
	/// The family of folder types with the values a folder entry holds and the folder paths of entries.
	/// </summary>
	public interface IConnectionTypeInfo
	{
	}
}
