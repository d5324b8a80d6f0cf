using System;
using System.Security.Cryptography;
using System.Text;
using App;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// G1: the formats CryptoHelper writes and reads, the master key and password hashes.
	/// </summary>
	[Collection("Program")]
	public class CryptoTests
	{
		private static string TryDecrypt(Func<string> decrypt)
		{
			try
			{
				return decrypt();
			}
			catch (CryptographicException)
			{
				return null;
			}
		}

		private static string Tamper(string hex)
		{
			char last = hex[hex.Length - 1];
			return hex.Substring(0, hex.Length - 1) + (last == '0' ? '1' : '0');
		}

		[Fact]
		public void PasswordFormatDecryptsOnlyWithItsPassword()
		{
			string cipher = CryptoHelper.Encrypt("host=server01", "p4ss");

			Assert.Equal("host=server01", CryptoHelper.Decrypt(cipher, "p4ss"));
			Assert.NotEqual("host=server01", TryDecrypt(() => CryptoHelper.Decrypt(cipher, "wrong")));
		}

		[Fact]
		public void KeyedFormatRefusesTamperedCipherText()
		{
			byte[] key = CryptoHelper.GenerateRandomBytes(32);
			string cipher = CryptoHelper.Encrypt("secret value", key);

			Assert.Equal("secret value", CryptoHelper.Decrypt(cipher, key));
			Assert.NotEqual("secret value", TryDecrypt(() => CryptoHelper.Decrypt(Tamper(cipher), key)));
		}

		[Fact]
		public void WrappedKeyFormatNeedsItsPassword()
		{
			string cipher = CryptoHelper.EncryptString("wrapped", "p4ss");

			Assert.Equal("wrapped", CryptoHelper.DecryptString(cipher, "p4ss"));
			Assert.Null(CryptoHelper.DecryptString(cipher, "wrong"));
		}

		[Fact]
		public void MasterKeyRotatesAndLoadsOnlyWithItsPassword()
		{
			CryptoHelper.RotateMasterkey("master");
			string first = Convert.ToBase64String(CryptoHelper.EncryptWithMasterkey("entry"));
			CryptoHelper.RotateMasterkey("master");

			Assert.False(CryptoHelper.TryLoadMasterkey("wrong"));
			Assert.True(CryptoHelper.TryLoadMasterkey("master"));
			Assert.Equal("entry", Encoding.UTF8.GetString(CryptoHelper.DecryptVersioned(first, CryptoHelper.OldMasterkey)));
			string second = Convert.ToBase64String(CryptoHelper.EncryptWithMasterkey("entry"));
			Assert.Equal("entry", Encoding.UTF8.GetString(CryptoHelper.DecryptVersioned(second)));
		}

		[Fact]
		public void PasswordHashVerifiesOnlyItsPassword()
		{
			string hash = CryptoHelper.HashPassword("p4ss");

			Assert.True(CryptoHelper.VerifyPassword(hash, "p4ss"));
			Assert.False(CryptoHelper.VerifyPassword(hash, "wrong"));
		}
	

		[Fact]
		public void CryptoServiceEncryptsWithKeyAndSaltAndKeepsEncryptedSettings()
		{
			ICryptoService crypto = new CryptoService();
			string cipher = crypto.EncryptWithKey("token", "key", "salt");

			Assert.Equal("token", crypto.DecryptData(cipher, "key", "salt"));
			Assert.Throws<CryptographicException>(() => crypto.DecryptData(cipher, "key", "other salt"));

			crypto.SetConfigValue("crypto-test", "proxy password", "key", true);
			Assert.Equal("proxy password", crypto.DeserializeConfig<string>("crypto-test", true, "key"));
			Assert.Throws<CryptographicException>(() => crypto.DeserializeConfig<string>("crypto-test", true, "wrong"));
		}
	}
}
