// Stand-in for macOS Foundation: a URL connection that really connects to the server; for https it
// performs the TLS handshake and hands the server certificate to the delegate as a server trust challenge; for
// http it sends the request and hands the response to a data delegate.
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Security;

namespace Foundation
{
	/// <summary>
	/// A connection loading a URL request, reporting to a delegate.
	/// </summary>
	public class NSUrlConnection : NSObject
	{
		const string UrlErrorDomain = "NSURLErrorDomain";

		readonly NSUrlRequest request;
		readonly NSUrlConnectionDelegate connectionDelegate;
		NSOperationQueue delegateQueue;
		int started;
		volatile bool cancelled;
		TcpClient client;

		public NSUrlConnection(NSUrlRequest request, NSUrlConnectionDelegate connectionDelegate, bool startImmediately)
		{
			if (request == null)
				throw new ArgumentNullException("request");
			this.request = request;
			this.connectionDelegate = connectionDelegate;
			if (startImmediately)
				Start();
		}

		/// <summary>
		/// The queue the delegate is called on.
		/// </summary>
		public void SetDelegateQueue(NSOperationQueue queue)
		{
			delegateQueue = queue;
		}

		/// <summary>
		/// Starts loading in the background; later calls do nothing.
		/// </summary>
		public void Start()
		{
			if (Interlocked.Exchange(ref started, 1) != 0)
				return;
			new Thread(Load) { IsBackground = true, Name = "NSUrlConnection" }.Start();
		}

		/// <summary>
		/// Stops loading; the delegate is not called any more.
		/// </summary>
		public void Cancel()
		{
			cancelled = true;
			var current = client;
			if (current != null)
				current.Close();
		}

		void Load()
		{
			Uri uri;
			if (!Uri.TryCreate(request.Url.AbsoluteString, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				Fail(-1002, "unsupported URL");
				return;
			}
			try
			{
				client = new TcpClient();
				var connect = client.BeginConnect(uri.Host, uri.Port, null, null);
				if (!connect.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(request.TimeoutInterval)))
				{
					Fail(-1001, "The request timed out.");
					return;
				}
				client.EndConnect(connect);
				if (uri.Scheme == Uri.UriSchemeHttps)
					Handshake(uri);
				else
					Respond(uri);
			}
			catch (SocketException ex)
			{
				if (ex.SocketErrorCode == SocketError.HostNotFound || ex.SocketErrorCode == SocketError.NoData || ex.SocketErrorCode == SocketError.TryAgain)
					Fail(-1003, "A server with the specified hostname could not be found.");
				else
					Fail(-1004, "Could not connect to the server.");
			}
			catch (Exception ex) when (ex is AuthenticationException || ex is System.IO.IOException)
			{
				Fail(-1200, "An SSL error has occurred and a secure connection to the server cannot be made.");
			}
			catch (ObjectDisposedException)
			{
				// Cancelled while connecting.
			}
			finally
			{
				if (client != null)
					client.Close();
			}
		}

		void Handshake(Uri uri)
		{
			X509Certificate2 certificate = null;
			X509Certificate2Collection presented = new X509Certificate2Collection();
			using (var ssl = new SslStream(client.GetStream(), false, (sender, cert, chain, errors) =>
			{
				if (cert != null)
					certificate = new X509Certificate2(cert);
				if (chain != null)
				{
					foreach (var element in chain.ChainElements)
						presented.Add(new X509Certificate2(element.Certificate));
				}
				return true;
			}))
			{
				ssl.AuthenticateAsClient(uri.Host);
			}
			if (certificate == null)
			{
				Fail(-1200, "An SSL error has occurred and a secure connection to the server cannot be made.");
				return;
			}
			var trust = new SecTrust(certificate, presented, uri.Host);
			var space = new NSUrlProtectionSpace(uri.Host, uri.Port, uri.Scheme, NSUrlProtectionSpace.AuthenticationMethodServerTrust, trust);
			var challenge = new NSUrlAuthenticationChallenge(space);
			Dispatch(() => connectionDelegate.WillSendRequestForAuthenticationChallenge(this, challenge));
		}

		// Sends the request over plain http and hands the response to a data delegate once its status line arrives.
		void Respond(Uri uri)
		{
			var stream = client.GetStream();
			var head = System.Text.Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Authority + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.ReadTimeout = (int)(request.TimeoutInterval * 1000);
			var status = new System.IO.StreamReader(stream, System.Text.Encoding.ASCII).ReadLine();
			if (status == null || !status.StartsWith("HTTP/", StringComparison.Ordinal))
			{
				Fail(-1011, "There was a bad response from the server.");
				return;
			}
			var dataDelegate = connectionDelegate as NSUrlConnectionDataDelegate;
			if (dataDelegate != null)
				Dispatch(() => dataDelegate.ReceivedResponse(this, new NSUrlResponse(request.Url)));
		}

		void Fail(long code, string description)
		{
			var error = NSError.Create(UrlErrorDomain, code, description);
			Dispatch(() => connectionDelegate.FailedWithError(this, error));
		}

		void Dispatch(Action call)
		{
			if (cancelled || connectionDelegate == null)
				return;
			var queue = delegateQueue;
			if (queue != null)
			{
				queue.AddOperation(() =>
				{
					if (!cancelled)
						call();
				});
			}
			else
			{
				lock (MainThread)
					call();
			}
		}
	}
}
