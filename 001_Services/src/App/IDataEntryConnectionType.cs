namespace App
{
	/// <summary>
	/// The family of information entry types (credentials, secure notes, software, web sites ...) with its
	/// templates and the fields it shows and copies.
	/// </summary>
	public interface IDataEntryConnectionType
	{
	}
}
