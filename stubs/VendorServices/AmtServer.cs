// Stand-in for the Intel AMT web interface of a machine's firmware: it listens on 127.0.0.1 at the AMT web
// port (16992), asks for HTTP Digest authentication with the account a test gives it, and keeps the
// redirection messages it receives (boot configuration, power state) and the power state they set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VendorServices
{
	/// <summary>
	/// The AMT web interface: digest-authenticated posts to /RedirectionService/ss.
	/// </summary>
	public sealed class AmtServer : LocalHttpServer
	{
		private const string Realm = "Digest:AMT";
		private readonly string userName;
		private readonly string password;
		private readonly string nonce = Guid.NewGuid().ToString("N");
		private readonly List<string> messages = new List<string>();

		/// <summary>Starts the interface on a port (16992 is the AMT web port) with its account.</summary>
		public AmtServer(int port, string userName, string password)
			: base(port)
		{
			this.userName = userName;
			this.password = password;
		}

		/// <summary>Gets the power state last set (0 for none).</summary>
		public int PowerState { get; private set; }

		/// <summary>Gets the messages received, in order.</summary>
		public string[] Messages
		{
			get
			{
				lock (this.messages)
				{
					return this.messages.ToArray();
				}
			}
		}

		/// <inheritdoc />
		protected override string Answer(HttpListenerRequest request, string body, HttpListenerResponse response)
		{
			if (!this.Authenticated(request))
			{
				response.StatusCode = 401;
				response.AddHeader("WWW-Authenticate", "Digest realm=\"" + Realm + "\", nonce=\"" + this.nonce + "\", qop=\"auth\"");
				return "unauthorized";
			}

			lock (this.messages)
			{
				this.messages.Add(body);
				if (body.StartsWith("{", StringComparison.Ordinal) && JObject.Parse(body)["powerstate"] != null)
				{
					this.PowerState = (int)JObject.Parse(body)["powerstate"];
				}
			}

			return "{\"status\":0}";
		}

		private bool Authenticated(HttpListenerRequest request)
		{
			string header = request.Headers["Authorization"];
			if (header == null || !header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			Dictionary<string, string> values = header.Substring(7).Split(',')
				.Select(p => p.Trim().Split(new[] { '=' }, 2))
				.Where(p => p.Length == 2)
				.ToDictionary(p => p[0], p => p[1].Trim('"'));
			string ha1 = Md5(this.userName + ":" + Realm + ":" + this.password);
			string ha2 = Md5(request.HttpMethod + ":" + values["uri"]);
			string expected = values.ContainsKey("qop")
				? Md5(ha1 + ":" + this.nonce + ":" + values["nc"] + ":" + values["cnonce"] + ":" + values["qop"] + ":" + ha2)
				: Md5(ha1 + ":" + this.nonce + ":" + ha2);
			return values["username"] == this.userName && values["response"] == expected;
		}

		private static string Md5(string text)
		{
			using (var md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty).ToLowerInvariant();
			}
		}
	}
}
