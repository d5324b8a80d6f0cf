namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of a database field.
	/// </summary>
	public enum FieldType
	{
		Identity = 0
	}
}
