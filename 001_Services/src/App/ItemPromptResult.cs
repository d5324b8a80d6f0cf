namespace App
{
	/// <summary>
	/// The vault item chosen.
	/// </summary>
	public sealed class ItemPromptResult
	{
		/// <summary>Gets or sets a value indicating whether the choice was cancelled.</summary>
		public bool Canceled { get; set; }

		/// <summary>Gets or sets the id of the item.</summary>
		public string UuId { get; set; }
	}
}
