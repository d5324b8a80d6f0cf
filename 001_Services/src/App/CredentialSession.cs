namespace App
{
	/// <summary>
	/// The answer of the user to the prompt of a credential entry whose value is given when it is used.
	/// </summary>
	public sealed class CredentialSession
	{
		/// <summary>Gets whether the user answered.</summary>
		public bool IsConnected { get; set; }

		/// <summary>Gets the value given.</summary>
		public CredentialDynamicParameter CredentialDynamicParameter { get; set; } = new CredentialDynamicParameter();
	}
}
