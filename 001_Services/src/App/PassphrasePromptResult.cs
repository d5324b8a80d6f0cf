namespace App
{
	/// <summary>
	/// The answer to a passphrase prompt.
	/// </summary>
	public class PassphrasePromptResult
	{
		/// <summary>Gets or sets whether the prompt was cancelled.</summary>
		public bool Canceled { get; set; }

		/// <summary>Gets or sets the passphrase.</summary>
		public string Passphrase { get; set; }
	}
}
