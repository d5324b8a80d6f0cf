namespace App
{
	/// <summary>
	/// The group a web login preset is listed under.
	/// </summary>
	public enum DataEntryTemplateGroup
	{
		/// <summary>Banks.</summary>
		BankingAccounts,

		/// <summary>Trade and payment sites.</summary>
		Commerce,

		/// <summary>Mail providers.</summary>
		MailAccess,

		/// <summary>Social networks.</summary>
		SocialNetwork,

		/// <summary>Other sites.</summary>
		Other,

		/// <summary>Shops.</summary>
		Shopping
	}
}
