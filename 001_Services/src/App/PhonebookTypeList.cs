namespace App
{
	/// <summary>
	/// Which phone book a dial-up VPN uses.
	/// </summary>
	public enum PhonebookTypeList
	{
		/// <summary>The system's phone book.</summary>
		None,

		/// <summary>A phone book file given in the entry.</summary>
		Specified
	}
}
