namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Filter of login attempts.
	/// </summary>
	[Serializable]
	public class LoginAttemptFilterEntity
	{
		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the first day.</summary>
		public DateTime? StartDate { get; set; }

		/// <summary>Gets or sets the last day.</summary>
		public DateTime? EndDate { get; set; }

		/// <summary>Gets or sets whether only successes (or failures) are wanted.</summary>
		public bool? Succeeded { get; set; }
	}
}
