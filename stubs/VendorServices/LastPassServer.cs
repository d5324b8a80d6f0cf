// Stand-in for the LastPass service: it keeps the accounts and items a test gives it, checks the log-on hash
// of the key derived from the master password, and hands the items encrypted with that key (AES-256-CBC).
// The program's LastPass client reaches it through LASTPASS_URL.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace VendorServices
{
	/// <summary>
	/// The LastPass service: iterations, log-on and the items of the account.
	/// </summary>
	public sealed class LastPassServer : LocalHttpServer
	{
		private const int Iterations = 5000;
		private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
		private readonly Dictionary<string, List<string[]>> items = new Dictionary<string, List<string[]>>();
		private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

		/// <summary>Starts the service on a free port.</summary>
		public LastPassServer()
			: base(0)
		{
		}

		/// <summary>Adds an account.</summary>
		public void AddAccount(string email, string password)
		{
			this.passwords[email] = password;
			this.items[email] = new List<string[]>();
		}

		/// <summary>Adds an item to an account: its id, name, user name, password, address and folder.</summary>
		public void AddItem(string email, params string[] item)
		{
			this.items[email].Add(item);
		}

		/// <inheritdoc />
		protected override string Answer(HttpListenerRequest request, string body, HttpListenerResponse response)
		{
			NameValueCollection form = HttpUtility.ParseQueryString(body);
			lock (this.passwords)
			{
				switch (request.Url.AbsolutePath)
				{
					case "/iterations.php":
						return Iterations.ToString();
					case "/login.php":
						return this.Login(form["username"] ?? string.Empty, form["hash"]);
					case "/getaccts.php":
						Cookie cookie = request.Cookies["PHPSESSID"];
						string email;
						if (cookie == null || !this.sessions.TryGetValue(Uri.UnescapeDataString(cookie.Value), out email))
						{
							response.StatusCode = 403;
							return "not logged on";
						}

						byte[] key = Derive(Encoding.UTF8.GetBytes(this.passwords[email]), Encoding.UTF8.GetBytes(email), Iterations);
						var accounts = new JArray(this.items[email].Select(i => new JObject
						{
							{ "id", i[0] },
							{ "name", Encrypt(i[1], key) },
							{ "username", Encrypt(i[2], key) },
							{ "password", Encrypt(i[3], key) },
							{ "url", Encrypt(i[4], key) },
							{ "group", Encrypt(i[5], key) }
						}));
						return new JObject { { "accounts", accounts } }.ToString();
					default:
						response.StatusCode = 404;
						return "not found";
				}
			}
		}

		private string Login(string email, string hash)
		{
			string password;
			if (!this.passwords.TryGetValue(email, out password))
			{
				return "{\"error\":{\"cause\":\"unknownemail\",\"message\":\"Unknown e-mail.\"}}";
			}

			byte[] key = Derive(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(email), Iterations);
			if (hash != BitConverter.ToString(Derive(key, Encoding.UTF8.GetBytes(password), 1)).Replace("-", string.Empty).ToLowerInvariant())
			{
				return "{\"error\":{\"cause\":\"unknownpassword\",\"message\":\"Invalid password.\"}}";
			}

			string session = Guid.NewGuid().ToString("N");
			this.sessions[session] = email;
			return new JObject { { "sessionid", session } }.ToString();
		}

		/// <summary>PBKDF2 with HMAC-SHA256, one 32-byte block (any salt length, as LastPass uses).</summary>
		private static byte[] Derive(byte[] password, byte[] salt, int iterations)
		{
			using (var hmac = new HMACSHA256(password))
			{
				byte[] block = hmac.ComputeHash(salt.Concat(new byte[] { 0, 0, 0, 1 }).ToArray());
				byte[] result = (byte[])block.Clone();
				for (int i = 1; i < iterations; i++)
				{
					block = hmac.ComputeHash(block);
					for (int j = 0; j < result.Length; j++)
					{
						result[j] ^= block[j];
					}
				}

				return result;
			}
		}

		private static string Encrypt(string text, byte[] key)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				aes.GenerateIV();
				byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					return "!" + Convert.ToBase64String(aes.IV) + "|" + Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
				}
			}
		}
	}
}
