namespace App
{
	/// <summary>
	/// The tokens of a GoTo sign-in.
	/// </summary>
	public sealed class TokenResponse
	{
		/// <summary>Gets or sets the access token.</summary>
		public string AccessToken { get; set; }

		/// <summary>Gets or sets the refresh token.</summary>
		public string RefreshToken { get; set; }
	}
}
