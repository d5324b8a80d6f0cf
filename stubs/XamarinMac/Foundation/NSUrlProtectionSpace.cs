// Stand-in for macOS Foundation: a protection space is a plain object holding the server and the way it
// authenticates.
using Security;

namespace Foundation
{
	/// <summary>
	/// A server or area on a server that requires authentication.
	/// </summary>
	public class NSUrlProtectionSpace : NSObject
	{
		static readonly NSString authenticationMethodServerTrust = new NSString("NSURLAuthenticationMethodServerTrust");

		internal NSUrlProtectionSpace(string host, int port, string protocol, string authenticationMethod, SecTrust serverSecTrust)
		{
			Host = host;
			Port = port;
			Protocol = protocol;
			AuthenticationMethod = authenticationMethod;
			ServerSecTrust = serverSecTrust;
		}

		/// <summary>
		/// The method of the server trust challenge: verifying the server's certificate.
		/// </summary>
		public static NSString AuthenticationMethodServerTrust
		{
			get { return authenticationMethodServerTrust; }
		}

		/// <summary>
		/// The server's host name.
		/// </summary>
		public string Host { get; private set; }

		/// <summary>
		/// The server's port.
		/// </summary>
		public nint Port { get; private set; }

		/// <summary>
		/// The protocol, e.g. "https".
		/// </summary>
		public string Protocol { get; private set; }

		/// <summary>
		/// How the server authenticates.
		/// </summary>
		public string AuthenticationMethod { get; private set; }

		/// <summary>
		/// The server's certificate trust, for a server trust challenge.
		/// </summary>
		public SecTrust ServerSecTrust { get; private set; }
	}
}
