namespace App
{
	/// <summary>
	/// Options of a clone of an entry.
	/// </summary>
	public class CloneOptions
	{
		/// <summary>
		/// True when the clone gets new ids.
		/// </summary>
		public bool NewId { get; set; }

		/// <summary>
		/// True when the sub entries are cloned.
		/// </summary>
		public bool IncludeChildren { get; set; } = true;
	}
}
