namespace App
{
	/// <summary>
	/// Synchronizes the program with its command line.
	/// </summary>
	public interface ISyncAdapter
	{
		/// <summary>Synchronizes (starts over).</summary>
		void Synchronize();

		/// <summary>Handles the given arguments; returns the count of items handled, or null.</summary>
		int? CountItems(string[] args);
	}
}
