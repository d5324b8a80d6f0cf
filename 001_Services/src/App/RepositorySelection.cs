namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// Repository chosen by the user.
	/// </summary>
	[Serializable]
	public class RepositorySelection
	{
		/// <summary>Gets or sets the repository chosen.</summary>
		public RepositoryEntity Repository { get; set; }

		/// <summary>Gets or sets a value indicating whether the user canceled.</summary>
		public bool Canceled { get; set; }
	}
}
