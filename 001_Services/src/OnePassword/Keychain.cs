using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace OnePassword
{
	/// <summary>
	/// A 1Password data folder (OPVault format) opened with its master password: "default/profile.js" holds the
	/// salt, the iteration count and the master and overview keys (opdata01, under PBKDF2-SHA512 keys of the
	/// master password); the "default/band_*.js" files hold the items, each with its own key.
	/// </summary>
	public sealed class Keychain
	{
		private readonly Dictionary<string, JObject> items = new Dictionary<string, JObject>();
		private readonly byte[] masterKeys;
		private readonly byte[] overviewKeys;

		/// <summary>Opens a data folder.</summary>
		/// <exception cref="ArgumentException">The folder holds no vault ("path"), or the password is wrong ("masterPassword").</exception>
		public Keychain(string path, string masterPassword)
		{
			string folder = Path.Combine(path ?? string.Empty, "default");
			string profileFile = Path.Combine(folder, "profile.js");
			if (!File.Exists(profileFile))
			{
				throw new ArgumentException("No 1Password data folder here.", "path");
			}

			JObject profile = ReadScript(profileFile);
			byte[] derived;
			using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(masterPassword ?? string.Empty), Convert.FromBase64String((string)profile["salt"]), (int)profile["iterations"], HashAlgorithmName.SHA512))
			{
				derived = pbkdf2.GetBytes(64);
			}

			using (var sha = SHA512.Create())
			{
				this.masterKeys = sha.ComputeHash(OpData(Convert.FromBase64String((string)profile["masterKey"]), derived));
				this.overviewKeys = sha.ComputeHash(OpData(Convert.FromBase64String((string)profile["overviewKey"]), derived));
			}

			foreach (string band in Directory.GetFiles(folder, "band_*.js"))
			{
				foreach (JProperty item in ReadScript(band).Properties())
				{
					this.items[item.Name] = (JObject)item.Value;
				}
			}
		}

		/// <summary>Gets an item by id, decrypted.</summary>
		public bool TryGetItem(string uuid, out KeychainItem item)
		{
			item = null;
			JObject entry;
			if (string.IsNullOrEmpty(uuid) || !this.items.TryGetValue(uuid, out entry))
			{
				return false;
			}

			byte[] sealedKey = Convert.FromBase64String((string)entry["k"]);
			Authenticate(sealedKey, this.masterKeys);
			byte[] itemKeys = Decrypt(this.masterKeys, sealedKey.Skip(0).Take(16).ToArray(), sealedKey.Skip(16).Take(sealedKey.Length - 48).ToArray());
			JObject details = JObject.Parse(Encoding.UTF8.GetString(OpData(Convert.FromBase64String((string)entry["d"]), itemKeys)));
			JObject overview = JObject.Parse(Encoding.UTF8.GetString(OpData(Convert.FromBase64String((string)entry["o"]), this.overviewKeys)));
			var fields = (details["fields"] ?? new JArray()).GroupBy(f => (string)f["designation"] ?? string.Empty, StringComparer.Ordinal).ToDictionary(g => g.Key, g => (string)g.First()["value"], StringComparer.Ordinal);
			string userName, password;
			fields.TryGetValue("username", out userName);
			fields.TryGetValue("password", out password);
			item = new KeychainItem { Uuid = uuid, Title = (string)overview["title"], Url = (string)overview["url"], UserName = userName, Password = password ?? (string)details["password"] };
			return true;
		}

		/// <summary>Opens "opdata01": the header, the plain text length, an IV, the AES-256-CBC text (padded in front) and an HMAC-SHA256.</summary>
		private static byte[] OpData(byte[] data, byte[] keys)
		{
			Authenticate(data, keys);
			long length = BitConverter.ToInt64(data, 8);
			byte[] plain = Decrypt(keys, data.Skip(16).Take(16).ToArray(), data.Skip(32).Take(data.Length - 64).ToArray());
			return plain.Skip(plain.Length - (int)length).ToArray();
		}

		private static void Authenticate(byte[] data, byte[] keys)
		{
			using (var hmac = new HMACSHA256(keys.Skip(32).Take(32).ToArray()))
			{
				if (!hmac.ComputeHash(data, 0, data.Length - 32).SequenceEqual(data.Skip(data.Length - 32)))
				{
					throw new ArgumentException("The master password is wrong.", "masterPassword");
				}
			}
		}

		private static byte[] Decrypt(byte[] keys, byte[] iv, byte[] cipher)
		{
			using (var aes = Aes.Create())
			{
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform decryptor = aes.CreateDecryptor(keys.Take(32).ToArray(), iv))
				{
					return decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
				}
			}
		}

		private static JObject ReadScript(string file)
		{
			string text = File.ReadAllText(file);
			int start = text.IndexOf('{');
			return JObject.Parse(text.Substring(start, text.LastIndexOf('}') - start + 1));
		}
	}
}
