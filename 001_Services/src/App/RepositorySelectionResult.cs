namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// Repository chosen by the user in a list.
	/// </summary>
	[Serializable]
	public class RepositorySelectionResult
	{
		/// <summary>Gets or sets the repository chosen.</summary>
		public RepositoryEntity Repository { get; set; }

		/// <summary>Gets or sets a value indicating whether the user canceled.</summary>
		public bool Canceled { get; set; }
	}
}
