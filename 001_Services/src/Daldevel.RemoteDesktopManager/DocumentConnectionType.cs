namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of a document entry.
	/// </summary>
	public enum DocumentConnectionType
	{
		Excel = 0,
		Html = 1,
		Image = 2,
		MAC = 3,
		OpenExcel = 4,
		OpenImage = 5,
		OpenPDF = 6,
		OpenPowerpoint = 7,
		OpenWord = 8,
		PDF = 9,
		Powerpoint = 10,
		Reference = 11,
		Text = 12,
		Word = 13
	}
}
