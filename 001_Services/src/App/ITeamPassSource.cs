namespace App
{
	/// <summary>
	/// A TeamPass server that credential entries of that kind read an item from.
	/// </summary>
	public interface ITeamPassSource
	{
		/// <summary>Gets the login (column 0) and password (column 1) of an item.</summary>
		string[,] GetLoginCredentials(string uri, string apiKey, string itemId);
	}
}
