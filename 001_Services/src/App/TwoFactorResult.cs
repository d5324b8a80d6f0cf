/// <summary>
/// Result of the request of a second factor.
/// </summary>
public sealed class TwoFactorResult
{
	/// <summary>Gets or sets a value indicating whether the request was made.</summary>
	public bool Succeeded { get; set; }

	/// <summary>Gets or sets the identifier of the request.</summary>
	public string RequestID { get; set; }

	/// <summary>Gets or sets the reason of a failure.</summary>
	public string ErrorMessage { get; set; }
}
