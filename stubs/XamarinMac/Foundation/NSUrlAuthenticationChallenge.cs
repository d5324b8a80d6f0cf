// Stand-in for macOS Foundation: an authentication challenge is a plain object holding its protection space.
namespace Foundation
{
	/// <summary>
	/// A challenge a server sends a connection.
	/// </summary>
	public class NSUrlAuthenticationChallenge : NSObject
	{
		internal NSUrlAuthenticationChallenge(NSUrlProtectionSpace space)
		{
			ProtectionSpace = space;
		}

		/// <summary>
		/// The space that needs authentication.
		/// </summary>
		public NSUrlProtectionSpace ProtectionSpace { get; private set; }
	}
}
