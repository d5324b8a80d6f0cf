namespace App
{
	/// <summary>
	/// Something that can be refreshed.
	/// </summary>
	public interface IRefreshable
	{
		/// <summary>Refreshes.</summary>
		void Refresh();
	}
}
