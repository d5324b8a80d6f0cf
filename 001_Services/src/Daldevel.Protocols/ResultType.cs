namespace Daldevel.Protocols
{
	/// <summary>
	/// Kind of a file transfer client result.
	/// </summary>
	public enum ResultType
	{
		AsyncDownload = 0,
		AsyncList = 1,
		AsyncPath = 2,
		AsyncUpload = 3,
		CreateDirectory = 4,
		Directory = 5,
		Download = 6,
		List = 7,
		Upload = 8
	}
}
