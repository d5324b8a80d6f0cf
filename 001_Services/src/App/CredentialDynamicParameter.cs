namespace App
{
	/// <summary>
	/// A value given by the user when a credential entry is used.
	/// </summary>
	public sealed class CredentialDynamicParameter
	{
		/// <summary>Gets whether a value was given.</summary>
		public bool Result { get; set; }

		/// <summary>Gets the value.</summary>
		public string Value { get; set; }
	}
}
