using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Daldevel.LastPassManagement
{
	/// <summary>
	/// A LastPass vault: the log-on to the LastPass server (<see cref="BaseUrl"/>) with a hash of the key derived
	/// from the master password, then the items fetched and decrypted with that key (AES-256-CBC).
	/// </summary>
	public sealed class Vault
	{
		private Vault(Account[] accounts)
		{
			this.Accounts = accounts;
		}

		/// <summary>Gets or sets the address of the LastPass server.</summary>
		public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("LASTPASS_URL") ?? "https://lastpass.com";

		/// <summary>Gets the items of the vault.</summary>
		public Account[] Accounts { get; private set; }

		/// <summary>Logs on and fetches the vault.</summary>
		/// <exception cref="LoginException">The log-on failed.</exception>
		/// <exception cref="FetchException">The vault could not be fetched.</exception>
		public static Vault Open(string username, string password, ClientInfo clientInfo, Ui ui)
		{
			int iterations = int.Parse(Post("iterations.php", new NameValueCollection { { "email", username } }).Trim());
			byte[] key = Derive(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(username), iterations);
			string hash = BitConverter.ToString(Derive(key, Encoding.UTF8.GetBytes(password), 1)).Replace("-", string.Empty).ToLowerInvariant();
			var form = new NameValueCollection
			{
				{ "username", username },
				{ "hash", hash },
				{ "iterations", iterations.ToString() },
				{ "method", clientInfo.Platform == Platform.Desktop ? "cli" : "mobile" },
				{ "imei", clientInfo.Id }
			};
			if (clientInfo.TrustThisDevice)
			{
				form.Add("trustlabel", clientInfo.Description);
			}

			JObject answer = JObject.Parse(Post("login.php", form));
			string cause = (string)answer.SelectToken("error.cause");
			if (cause == "googleauthrequired" || cause == "otprequired")
			{
				form.Add("otp", ui.ProvideSecondFactorPassword(cause == "otprequired" ? Ui.SecondFactorMethod.Yubikey : Ui.SecondFactorMethod.GoogleAuth));
				answer = JObject.Parse(Post("login.php", form));
				cause = (string)answer.SelectToken("error.cause");
			}
			else if (cause == "outofbandrequired")
			{
				ui.AskToApproveOutOfBand(Ui.OutOfBandMethod.LastPassAuthenticator);
				form.Add("outofbandrequest", "1");
				answer = JObject.Parse(Post("login.php", form));
				cause = (string)answer.SelectToken("error.cause") == "outofbandrequired" ? "outofbandfailed" : (string)answer.SelectToken("error.cause");
			}

			if (cause != null)
			{
				throw new LoginException(ReasonOf(cause), (string)answer.SelectToken("error.message") ?? cause);
			}

			return new Vault(Fetch((string)answer["sessionid"], key));
		}

		private static Account[] Fetch(string sessionId, byte[] key)
		{
			try
			{
				using (var client = new WebClient())
				{
					client.Headers[HttpRequestHeader.Cookie] = "PHPSESSID=" + Uri.EscapeDataString(sessionId ?? string.Empty);
					JObject blob = JObject.Parse(client.DownloadString(BaseUrl.TrimEnd('/') + "/getaccts.php"));
					return blob["accounts"].Select(a => new Account
					{
						Id = (string)a["id"],
						Name = Decrypt((string)a["name"], key),
						Username = Decrypt((string)a["username"], key),
						Password = Decrypt((string)a["password"], key),
						Url = Decrypt((string)a["url"], key),
						Group = Decrypt((string)a["group"], key)
					}).ToArray();
				}
			}
			catch (WebException ex)
			{
				throw new FetchException(ex.Message, ex);
			}
		}

		private static string Post(string page, NameValueCollection form)
		{
			try
			{
				using (var client = new WebClient())
				{
					return Encoding.UTF8.GetString(client.UploadValues(BaseUrl.TrimEnd('/') + "/" + page, form));
				}
			}
			catch (WebException ex)
			{
				throw new LoginException(LoginException.FailureReason.WebException, ex.Message, ex);
			}
		}

		private static LoginException.FailureReason ReasonOf(string cause)
		{
			switch (cause)
			{
				case "unknownemail":
					return LoginException.FailureReason.InvalidUsernameOrPassword;
				case "unknownpassword":
					return LoginException.FailureReason.IncorrectPassword;
				case "googleauthfailed":
				case "googleauthrequired":
					return LoginException.FailureReason.InvalidGoogleAuthenticatorCode;
				case "otpfailed":
				case "otprequired":
					return LoginException.FailureReason.IncorrectYubikeyPassword;
				case "outofbandfailed":
					return LoginException.FailureReason.OutOfBandApprovalFailed;
				default:
					return LoginException.FailureReason.OtherError;
			}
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

		/// <summary>Decrypts a field: "!" base64(IV) "|" base64(AES-256-CBC cipher text); empty stays empty.</summary>
		private static string Decrypt(string field, byte[] key)
		{
			if (string.IsNullOrEmpty(field))
			{
				return string.Empty;
			}

			string[] parts = field.Substring(1).Split('|');
			using (var aes = Aes.Create())
			using (ICryptoTransform decryptor = aes.CreateDecryptor(key, Convert.FromBase64String(parts[0])))
			{
				byte[] cipher = Convert.FromBase64String(parts[1]);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}
	}
}
