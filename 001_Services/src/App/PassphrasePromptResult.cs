namespace App
{
	/// <summary>
	/// The answer to a master password question.
	/// </summary>
	public sealed class PassphrasePromptResult
	{
		/// <summary>Gets or sets a value indicating whether the question was cancelled.</summary>
		public bool Canceled { get; set; }

		/// <summary>Gets or sets the password given.</summary>
		public string Passphrase { get; set; }
	}
}
