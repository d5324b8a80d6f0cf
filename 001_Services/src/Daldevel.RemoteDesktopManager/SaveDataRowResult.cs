namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Outcome of saving one row of a security table.
	/// </summary>
	public enum SaveDataRowResult
	{
		NoChange,
		DataSaved,
		NewUserAdded,
		Error,
		Ignored,
		Created = NewUserAdded,
		NewRowSaved = NewUserAdded,
		RowSaved = DataSaved,
		Saved = DataSaved,
		Success = DataSaved,
		Updated = DataSaved
	}
}
