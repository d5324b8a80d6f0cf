// Stand-in for macOS Foundation: the delegate of an NSUrlConnection; the connection calls these methods.
namespace Foundation
{
	/// <summary>
	/// Receives the events of a URL connection.
	/// </summary>
	public class NSUrlConnectionDelegate : NSObject
	{
		public NSUrlConnectionDelegate()
		{
		}

		/// <summary>
		/// The connection failed.
		/// </summary>
		public virtual void FailedWithError(NSUrlConnection connection, NSError error)
		{
		}

		/// <summary>
		/// The server asks the client to authenticate, or the client to accept the server's certificate.
		/// </summary>
		public virtual void WillSendRequestForAuthenticationChallenge(NSUrlConnection connection, NSUrlAuthenticationChallenge challenge)
		{
		}
	}
}
