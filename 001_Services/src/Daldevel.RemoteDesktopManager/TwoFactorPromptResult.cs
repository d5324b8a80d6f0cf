namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// Answer to the prompt of a second factor.
	/// </summary>
	[Serializable]
	public class TwoFactorPromptResult
	{
		/// <summary>Gets or sets the code entered.</summary>
		public string ValidationCode { get; set; }

		/// <summary>Gets or sets a value indicating whether the user canceled.</summary>
		public bool Canceled { get; set; }

		/// <summary>Gets or sets a value indicating whether the user chose to work offline.</summary>
		public bool GoOffline { get; set; }
	}
}
