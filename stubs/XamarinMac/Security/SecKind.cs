// Stand-in for macOS Security: kinds of keychain items.
namespace Security
{
	/// <summary>
	/// The class of a keychain item.
	/// </summary>
	public enum SecKind
	{
		GenericPassword,
		InternetPassword,
		Identity,
	}
}
