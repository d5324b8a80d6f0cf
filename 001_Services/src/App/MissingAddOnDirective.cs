namespace App
{
	/// <summary>
	/// What to do when an entry needs an add-on that is not installed.
	/// </summary>
	public enum MissingAddOnDirective
	{
		/// <summary>Ask the user whether to install it.</summary>
		Prompt,

		/// <summary>Install it without asking.</summary>
		AlwaysInstall,

		/// <summary>Never install it.</summary>
		NeverInstall
	}
}
