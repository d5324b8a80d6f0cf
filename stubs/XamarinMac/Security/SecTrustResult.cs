// Stand-in for macOS Security: results of a certificate trust evaluation, with their Security framework values.
namespace Security
{
	/// <summary>
	/// The outcome of <see cref="SecTrust.Evaluate"/>.
	/// </summary>
	public enum SecTrustResult
	{
		Proceed = 1,
		Unspecified = 4,
		RecoverableTrustFailure = 5,
	}
}
