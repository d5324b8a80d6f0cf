namespace App
{
	/// <summary>
	/// The item of an outside vault the user picked for a credential entry.
	/// </summary>
	public class VaultItemPromptResult
	{
		/// <summary>Gets or sets whether the prompt was cancelled.</summary>
		public bool Canceled { get; set; }

		/// <summary>Gets or sets the id of the item.</summary>
		public string UuId { get; set; }
	}
}
