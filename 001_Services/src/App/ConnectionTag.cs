namespace App
{
	/// <summary>
	/// A keyword (tag) of entries, written <c>:tag:</c> in their keywords, and whether it is chosen.
	/// </summary>
	public class ConnectionTag
	{
		/// <summary>
		/// Initializes a tag.
		/// </summary>
		public ConnectionTag(string value, bool enabled)
		{
			Value = value;
			Enabled = enabled;
		}

		/// <summary>Gets the tag.</summary>
		public string Value { get; private set; }

		/// <summary>Gets whether the tag is chosen.</summary>
		public bool Enabled { get; private set; }

		/// <summary>Returns the tag.</summary>
		public override string ToString()
		{
			return Value;
		}
	}
}
