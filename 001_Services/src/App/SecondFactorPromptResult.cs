namespace App
{
	/// <summary>
	/// The code of a second factor given.
	/// </summary>
	public sealed class SecondFactorPromptResult
	{
		/// <summary>Gets or sets a value indicating whether the question was cancelled.</summary>
		public bool Canceled { get; set; }

		/// <summary>Gets or sets the code.</summary>
		public string Key { get; set; }
	}
}
