// Stand-in for macOS Security: keychain status codes, with their Security framework values.
namespace Security
{
	/// <summary>
	/// Result codes of keychain calls.
	/// </summary>
	public enum SecStatusCode
	{
		Success = 0,
		Param = -50,
		DuplicateItem = -25299,
		ItemNotFound = -25300,
	}
}
