/*
 * Encrypts and decrypts byte arrays and strings in several envelope formats that coexist. Each
 * envelope starts with a version or format marker, so the matching decrypt path can be chosen
 * later. Password-based paths derive 32-byte AES keys with PBKDF2 (Rfc2898DeriveBytes). Key-based
 * paths encrypt with a caller key or with a static master key. RotateMasterkey creates that master
 * key and stores it, wrapped under a password, in GroupIds.SecretStore.Data; TryLoadMasterkey
 * unwraps it from there. One of the two must run before EncryptWithMasterkey or format-3
 * decryption is used without an explicit key.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App
{
	public static class CryptoHelper
	{
		/// <summary>
		/// Backing field for RandomGenerator. It is created on first use and then reused by every
		/// GenerateRandomBytes call.
		/// </summary>
		private static System.Security.Cryptography.RNGCryptoServiceProvider randomGenerator = null;
		/// <summary>
		/// Set by RotateMasterkey to the master key that was current before the rotation. It can be
		/// passed as the explicit key to DecryptVersioned.
		/// </summary>
		public static byte[] OldMasterkey
		{
			get;
			set;
		}
		/// <summary>
		/// The current 32-byte master key. Only RotateMasterkey and a successful TryLoadMasterkey
		/// set it, and it stays null until one of them runs.
		/// </summary>
		private static byte[] Masterkey
		{
			get;
			set;
		}

		private static System.Security.Cryptography.RNGCryptoServiceProvider RandomGenerator
		{
			get
			{
				return randomGenerator ?? (randomGenerator = new System.Security.Cryptography.RNGCryptoServiceProvider());
			}
		}

		/// <summary>
		/// Decodes the hex to bytes and decrypts through the private dispatcher with the key and no
		/// password. The plaintext is read as UTF-16 (Encoding.Unicode), the encoding
		/// Encrypt(string, byte[]) uses. Null or empty input gives an empty string; a dispatcher
		/// null gives null.
		/// </summary>
		public static string Decrypt(string hex, byte[] key)
		{
			if (string.IsNullOrEmpty(hex))
				return string.Empty;
			
			var decrypted = Decrypt(StringUtils.HexStringToByteArray(hex), null, key);
			return decrypted != null ? Encoding.Unicode.GetString(decrypted) : null;
		}

		public static byte[] Decrypt(byte[] data, byte[] key)
		{
			return Decrypt(data, null, key);
		}

		/// <summary>
		/// The password matters only when the data carries version 1; other versions reach the
		/// dispatcher with a null key.
		/// </summary>
		public static byte[] Decrypt(byte[] data, string password)
		{
			return Decrypt(data, password, null);
		}

		public static string Decrypt(string hex, string password)
		{
			if (string.IsNullOrEmpty(hex))
				return string.Empty;
			
			var decrypted = Decrypt(StringUtils.HexStringToByteArray(hex), password, null);
			return decrypted != null ? Encoding.Unicode.GetString(decrypted) : null;
		}

		/// <summary>
		/// Builds a version-1 envelope: a 4-byte big-endian 1, a 32-byte random salt, a 4-byte
		/// big-endian iteration count, then the EncryptionUtils.AesWithIVEncrypt output under the
		/// PBKDF2 key. A null password becomes empty here, as in the decrypt path, so both sides
		/// derive the same key.
		/// </summary>
		public static byte[] Encrypt(byte[] data, string password)
		{
			if (data == null)
				return null;
			
			password = password ?? string.Empty;
			int iterations = 12321;
			int size = 32;
			// Given a salt size instead of a salt, Rfc2898DeriveBytes generates a random 32-byte
			// salt. It is read back from Salt below and stored in the header.
			var deriveBytes = new Rfc2898DeriveBytes(password, size, iterations);
			byte[] derivedKey = deriveBytes.GetBytes(size);
			byte[] salt = deriveBytes.Salt;
			byte[] encrypted = EncryptionUtils.AesWithIVEncrypt(data, derivedKey);
			var versionBytes = BitConverter.GetBytes(1);
			var iterationBytes = BitConverter.GetBytes(iterations);
			// Header integers are stored big-endian. On a little-endian host GetBytes(1) gives 01
			// 00 00 00, and the reversal makes it 00 00 00 01; the dispatcher reverses it back
			// before ToInt32.
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(versionBytes);
				Array.Reverse(iterationBytes);
			}
			// With a 32-byte salt the header is 4 + 32 + 4 = 40 bytes, the offsets the
			// dispatcher's version-1 case reads.
			byte[] result = new byte[versionBytes.Length + salt.Length + iterationBytes.Length + encrypted.Length];
			System.Buffer.BlockCopy(versionBytes, 0, result, 0, versionBytes.Length);
			System.Buffer.BlockCopy(salt, 0, result, versionBytes.Length, salt.Length);
			System.Buffer.BlockCopy(iterationBytes, 0, result, versionBytes.Length + salt.Length, iterationBytes.Length);
			System.Buffer.BlockCopy(encrypted, 0, result, versionBytes.Length + salt.Length + iterationBytes.Length, encrypted.Length);
			return result;
		}

		/// <summary>
		/// Turns the text into UTF-16 bytes, builds a version-1 envelope and returns it as hex.
		/// Null or empty text yields an empty string without encrypting.
		/// </summary>
		public static string Encrypt(string text, string password)
		{
			return string.IsNullOrEmpty(text) ? string.Empty : StringUtils.ByteArrayToHexString(Encrypt(Encoding.Unicode.GetBytes(text), password));
		}

		public static string Encrypt(string text, byte[] key)
		{
			return string.IsNullOrEmpty(text) ? string.Empty : StringUtils.ByteArrayToHexString(EncryptVersion2Header(Encoding.Unicode.GetBytes(text), key));
		}

		/// <summary>
		/// Version-2 envelope: a 4-byte big-endian 2, followed directly by the AesWithIVEncrypt
		/// output. No salt or iteration count is stored, because the caller supplies the key.
		/// </summary>
		public static byte[] EncryptVersion2Header(byte[] data, byte[] key)
		{
			if (data == null)
				return null;
			
			byte[] encrypted = EncryptionUtils.AesWithIVEncrypt(data, key);
			var versionBytes = BitConverter.GetBytes(2);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(versionBytes);
			byte[] result = new byte[versionBytes.Length + encrypted.Length];
			System.Buffer.BlockCopy(versionBytes, 0, result, 0, versionBytes.Length);
			System.Buffer.BlockCopy(encrypted, 0, result, versionBytes.Length, encrypted.Length);
			return result;
		}

		/// <summary>
		/// Expects Base64 text; Convert.FromBase64String throws on malformed input.
		/// </summary>
		public static byte[] DecryptVersioned(string data, byte[] key = null)
		{
			return DecryptVersioned(Convert.FromBase64String(data), key);
		}

		/// <summary>
		/// Picks the path by the first byte. A 3 marks an EncryptWithMasterkey envelope. Any other
		/// value is treated as an EncryptString envelope and decrypted with the password held in
		/// GroupIds.SecretStore, ignoring the key argument.
		/// </summary>
		public static byte[] DecryptVersioned(byte[] data, byte[] key = null)
		{
            var format = data[0];
			if (format == 3)
				return DecryptWithMasterkey(data, key);
			return DecryptString(data, StringUtils.FromSecureString(GroupIds.SecretStore.Password));
		}

		public static byte[] EncryptWithMasterkey(string data, byte[] key = null)
		{
			return EncryptWithMasterkey(Encoding.UTF8.GetBytes(data), key);
		}

		/// <summary>
		/// Output is the format byte 3, then the 16-byte IV and CBC ciphertext from EncryptWithIV.
		/// For a 10-byte input that is 1 + 16 + 16 = 33 bytes. The static master key is used when
		/// no key is passed.
		/// </summary>
		public static byte[] EncryptWithMasterkey(byte[] data, byte[] key = null)
        {
            if (key == null)
                key = Masterkey;
            
            using (var memoryStream = new MemoryStream())
			{
				var encrypted = EncryptWithIV(data, key);
				memoryStream.WriteByte(3);
				memoryStream.Write(encrypted, 0, encrypted.Length);
				return memoryStream.ToArray();
			}
		}

		/// <summary>
		/// PBKDF2 over the UTF-8 bytes of the password, returning 32 bytes. RotateMasterkey and
		/// TryLoadMasterkey both call it, so the same password, salt and count give the same key.
		/// </summary>
		public static byte[] DeriveKey(string password, byte[] salt, int iterations = 132)
		{
			return DeriveKey(Encoding.UTF8.GetBytes(password), salt, iterations);
		}

		/// <summary>
		/// Byte overload, also used to derive the check hash from the master key itself.
		/// </summary>
		public static byte[] DeriveKey(byte[] password, byte[] salt, int iterations = 132)
		{
			using (var deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations))
				return deriveBytes.GetBytes(32);
		}

		/// <summary>
		/// Hashes the UTF-8 password with SHA-512, then rehashes the 64-byte result 13242 more
		/// times, 13243 hashes in all. The result is always 64 bytes.
		/// </summary>
		public static byte[] StretchPassword(string password)
		{
            using (var sha512 = System.Security.Cryptography.SHA512.Create())
			{
				var hash = sha512.ComputeHash(Encoding.UTF8.GetBytes(password));
				for (int i = 0; i < 13242; i++)
					hash = sha512.ComputeHash(hash);
				return hash;
			}
		}
		public static byte[] DecryptPayload(string data, byte[] key)
		{
			return DecryptPayload(Convert.FromBase64String(data), key);
		}

		/// <summary>
		/// Hands the whole array to DecryptRijndael, which steps past the first byte itself. The
		/// input must keep the layout EncryptRijndael writes.
		/// </summary>
		public static byte[] DecryptPayload(byte[] data, byte[] key)
		{
            var format = data[0];
			return DecryptRijndael(data, key);
		}

		public static byte[] EncryptRijndael(string data, byte[] key)
		{
			return EncryptRijndael(Encoding.UTF8.GetBytes(data), key);
		}

		/// <summary>
		/// Format byte 1 and the fresh 16-byte IV go straight to the memory stream before any data
		/// passes through the CryptoStream. The output is therefore 17 header bytes, then
		/// ciphertext. FlushFinalBlock must run before ToArray, or the padded last block is
		/// missing.
		/// </summary>
		public static byte[] EncryptRijndael(byte[] data, byte[] key)
		{
            using (var rijndael = new System.Security.Cryptography.RijndaelManaged())
			{
				rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
				rijndael.KeySize = 256;
				rijndael.GenerateIV();
				using (var encryptor = rijndael.CreateEncryptor(key, rijndael.IV))
				using (var memoryStream = new System.IO.MemoryStream())
                using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
				{
					memoryStream.WriteByte(1);
					memoryStream.Write(rijndael.IV, 0, rijndael.IV.Length);
					cryptoStream.Write(data, 0, data.Length);
					cryptoStream.FlushFinalBlock();
					return memoryStream.ToArray();
				}
			}
		}
		
		/// <summary>
		/// Replaces the master key with 32 random bytes and keeps the previous one in OldMasterkey.
		/// It stores a Base64 record in GroupIds.SecretStore.Data: 1 format byte, 4 iteration
		/// bytes, 32 salt, 64 wrapped key, 32 check salt and 32 check hash, 165 bytes in all.
		/// TryLoadMasterkey reads this layout.
		/// </summary>
		public static void RotateMasterkey(string password, int iterations = 1021)
        {
            OldMasterkey = Masterkey;
			Masterkey = GenerateRandomBytes(32);
			var salt = GenerateRandomBytes(32);
			// Written in machine byte order without reversal, which matches the plain
			// BitConverter.ToInt32 in TryLoadMasterkey.
			var iterationBytes = BitConverter.GetBytes(iterations);
			var checkSalt = GenerateRandomBytes(32);
			var passwordKey = DeriveKey(password, salt, iterations);
			// A 32-byte key becomes 48 bytes of ciphertext under PKCS7 padding. Adding the 16-byte
			// IV gives the 64 bytes TryLoadMasterkey reads.
			var encryptedMasterkey = EncryptWithIV(Masterkey, passwordKey);
			// The check hash lets a load confirm an unwrapped key. It uses a fifth of the
			// iterations by integer division: 204 for the default 1021.
			var checkHash = DeriveKey(Masterkey, checkSalt, iterations / 5);
            using (var stream = new System.IO.MemoryStream())
			{
				stream.WriteByte(1);
				stream.Write(iterationBytes, 0, iterationBytes.Length);
				stream.Write(salt, 0, salt.Length);
				stream.Write(encryptedMasterkey, 0, encryptedMasterkey.Length);
				stream.Write(checkSalt, 0, checkSalt.Length);
				stream.Write(checkHash, 0, checkHash.Length);
				GroupIds.SecretStore.Data = Convert.ToBase64String(stream.ToArray());
			}
        }
		
		public static byte[] GenerateRandomBytes(int length)
		{
			var bytes = new byte[length];
			RandomGenerator.GetBytes(bytes);
			return bytes;
		}

		/// <summary>
		/// Returns Base64 of 49 bytes: a zero byte (left at its default), a random 16-byte salt and
		/// a 32-byte PBKDF2 result at 1000 iterations. A null password gives null.
		/// </summary>
		public static string HashPassword(string password)
		{
			if (password == null)
				return null;
			
			byte[] salt;
			byte[] derivedKey;
			using (var deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(password, 16, 1000))
			{
				salt = deriveBytes.Salt;
				derivedKey = deriveBytes.GetBytes(32);
			}
			var result = new byte[49];
			System.Buffer.BlockCopy(salt, 0, result, 1, 16);
			System.Buffer.BlockCopy(derivedKey, 0, result, 17, 32);
			return Convert.ToBase64String(result);
		}

		/// <summary>
		/// Base64 text in, UTF-8 text out. A null from the byte-level decrypt is passed through as
		/// null.
		/// </summary>
		public static string DecryptString(string data, string password)
		{
			var decrypted = DecryptString(Convert.FromBase64String(data), password);
			return decrypted != null ? Encoding.UTF8.GetString(decrypted) : null;
		}

		/// <summary>
		/// UTF-8 bytes, encrypted, then Base64; the reverse of DecryptString(string, string).
		/// </summary>
		public static string EncryptString(string data, string password)
		{
			return Convert.ToBase64String(EncryptString(Encoding.UTF8.GetBytes(data), password));
		}

		/// <summary>
		/// Returns false on any exception or on a check-hash mismatch, and Masterkey is left
		/// unchanged in both cases. Only a verified key is stored.
		/// </summary>
		public static bool TryLoadMasterkey(string password)
		{
			try
			{
                var stored = Convert.FromBase64String(GroupIds.SecretStore.Data);
				var salt = new byte[32];
				var iterationBytes = new byte[4];
				var encryptedMasterkey = new byte[64];
				var checkSalt = new byte[32];
				var checkHash = new byte[32];
				using (var memoryStream = new MemoryStream(stored))
				{
					// Fields are read in the order RotateMasterkey writes them. The leading format
					// byte is read only to move past it.
					var format = memoryStream.ReadByte();
					var iterationBytesRead = memoryStream.Read(iterationBytes, 0, iterationBytes.Length);
					var saltRead = memoryStream.Read(salt, 0, salt.Length);
					var encryptedMasterkeyRead = memoryStream.Read(encryptedMasterkey, 0, encryptedMasterkey.Length);
					var checkSaltRead = memoryStream.Read(checkSalt, 0, checkSalt.Length);
					var checkHashRead = memoryStream.Read(checkHash, 0, checkHash.Length);
				}
				var iterations = BitConverter.ToInt32(iterationBytes, 0);
				var passwordKey = DeriveKey(password, salt, iterations);
                // A wrong password usually fails here with a padding exception, which the catch
                // turns into false. If the padding happens to be valid, the check hash below still
                // rejects the key.
                var masterkey = DecryptWithIV(encryptedMasterkey, passwordKey);
				var isValid = ConstantTimeEquals(checkHash, DeriveKey(masterkey, checkSalt, iterations / 5));
				if (!isValid)
					return false;
				Masterkey = masterkey;
				return true;
            }
            catch
            {
				return false;
			}
		}

		/// <summary>
		/// Rejects null arguments, and data that is not 49 bytes or whose first byte is not 0. It
		/// then recomputes PBKDF2 with the stored salt and 1000 iterations and compares in constant
		/// time. Malformed Base64 throws instead of returning false.
		/// </summary>
		public static bool VerifyPassword(string hash, string password)
		{
			if (hash == null)
				return false;
			if (password == null)
				return false;
			var data = Convert.FromBase64String(hash);
			if (data.Length != 49 || data[0] != 0)
				return false;
			var salt = new byte[16];
			System.Buffer.BlockCopy(data, 1, salt, 0, 16);
			var expected = new byte[32];
			System.Buffer.BlockCopy(data, 17, expected, 0, 32);
			byte[] derivedKey;
			using (var deriveBytes = new Rfc2898DeriveBytes(password, salt, 1000))
				derivedKey = deriveBytes.GetBytes(32);
			return ConstantTimeEquals(expected, derivedKey);
		}

		/// <summary>
		/// Reads the first 4 bytes as a big-endian version. Version 1 is a salted password envelope
		/// and version 2 a key envelope with a 4-byte header. Any other value decrypts the whole
		/// array with the key as data without a header. Input under 4 bytes returns null.
		/// </summary>
		private static byte[] Decrypt(byte[] data, string password, byte[] key)
        {
			if (data == null || data.Length < 4)
				return null;
			
			var versionBytes = new byte[4];
			System.Buffer.BlockCopy(data, 0, versionBytes, 0, 4);
			byte[] result;
			if (BitConverter.IsLittleEndian)
                Array.Reverse(versionBytes);

            int version = System.BitConverter.ToInt32(versionBytes, 0);
            switch (version)
            {
				case 1:
					password = password ?? string.Empty;
					var salt = new byte[32];
					var iterationBytes = new byte[4];
					var encrypted = new byte[data.Length - (versionBytes.Length + salt.Length + iterationBytes.Length)];
					System.Buffer.BlockCopy(data, versionBytes.Length, salt, 0, salt.Length);
					System.Buffer.BlockCopy(data, versionBytes.Length + salt.Length, iterationBytes, 0, iterationBytes.Length);
					System.Buffer.BlockCopy(data, versionBytes.Length + salt.Length + iterationBytes.Length, encrypted, 0, encrypted.Length);

					if (BitConverter.IsLittleEndian)
						Array.Reverse(iterationBytes);

                    // The count comes from the data, so envelopes written with any count decrypt;
                    // Encrypt writes 12321.
                    int iterations = System.BitConverter.ToInt32(iterationBytes, 0);
                    var deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations);
					var derivedKey = deriveBytes.GetBytes(32);
					result = EncryptionUtils.AesWithIVDecrypt(encrypted, derivedKey);
					break;

				case 2:
					var payload = new byte[data.Length - versionBytes.Length];
					System.Buffer.BlockCopy(data, versionBytes.Length, payload, 0, payload.Length);
					result = EncryptionUtils.AesWithIVDecrypt(payload, key);
					break;

				default:
					result = EncryptionUtils.AesWithIVDecrypt(data, key);
					break;
            }
            return result;
        }

		/// <summary>
		/// Drops the format-3 byte and decrypts the remaining IV plus ciphertext. It uses the given
		/// key or, if that is null, the current master key.
		/// </summary>
		private static byte[] DecryptWithMasterkey(byte[] data, byte[] key = null)
		{
			if (key == null)
				key = Masterkey;
			var payload = new byte[data.Length - 1];
			System.Buffer.BlockCopy(data, 1, payload, 0, payload.Length);
			return DecryptWithIV(payload, key);
        }
		
		/// <summary>
		/// The loop folds every byte with &amp;= and never exits early; NoOptimization keeps the
		/// JIT from rewriting it. The same reference, including both null, counts as equal. One
		/// null or a length difference counts as unequal.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        private static bool ConstantTimeEquals(byte[] left, byte[] right)
        {
            if (left == right)
				return true;
			
			if (left == null || right == null || left.Length != right.Length)
				return false;
			
			bool equal = true;
			for (int i = 0; i < left.Length; i++)
                equal &= left[i] == right[i];

            return equal;
		}

		/// <summary>
		/// Reads past the leading format byte and takes the next 16 bytes as the IV. The remaining
		/// bytes are piped through a CBC decryptor into a memory stream.
		/// </summary>
		private static byte[] DecryptRijndael(byte[] data, byte[] key)
		{
            using (var rijndael = new System.Security.Cryptography.RijndaelManaged())
			{
				rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
				rijndael.KeySize = 256;
				using (var inputStream = new System.IO.MemoryStream(data))
				using (var memoryStream = new System.IO.MemoryStream())
				{
					var iv = new byte[16];
					var format = inputStream.ReadByte();
					var ivRead = inputStream.Read(iv, 0, iv.Length);
					using (var decryptor = rijndael.CreateDecryptor(key, iv))
					using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Write))
					{
						inputStream.CopyTo(cryptoStream);
						cryptoStream.FlushFinalBlock();
						return memoryStream.ToArray();
					}
				}
			}
		}

		/// <summary>
		/// Expects the IV in front of the ciphertext, as EncryptWithIV writes it. The AES IV is 16
		/// bytes, so a 64-byte input leaves 48 bytes of ciphertext.
		/// </summary>
		private static byte[] DecryptWithIV(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
			{
				// If no AES implementation is available, an error is logged and null is returned
				// instead of throwing.
				if (aes == null)
				{
					GroupIds.Logger.Error(StringTable.DecodeString(949522), DebugLevel.Debug);
					return null;
				}
				aes.Mode = System.Security.Cryptography.CipherMode.CBC;
				aes.KeySize = 256;
				var cipherText = new byte[data.Length - ((System.Security.Cryptography.SymmetricAlgorithm)aes).IV.Length];
                var iv = new byte[((System.Security.Cryptography.SymmetricAlgorithm)aes).IV.Length];
				System.Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
				System.Buffer.BlockCopy(data, iv.Length, cipherText, 0, cipherText.Length);
				using (var decryptor = aes.CreateDecryptor(key, iv))
				using (var memoryStream = new System.IO.MemoryStream(cipherText))
                using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
				{
					// Plaintext is never longer than the ciphertext, so this buffer holds it. The
					// loop reads until Read returns 0, because one call may return fewer bytes.
					// The copy is then trimmed to bytesRead, which excludes the padding.
					var buffer = new byte[data.Length - iv.Length];
					var bytesRead = 0;
					int read;
					while ((read = cryptoStream.Read(buffer, bytesRead, buffer.Length - bytesRead)) > 0)
						bytesRead += read;
					var result = new byte[bytesRead];
					System.Buffer.BlockCopy(buffer, 0, result, 0, bytesRead);
					return result;
				}
			}
		}

		/// <summary>
		/// The format byte is the first byte of the 32-byte header. A 2 selects the scheme
		/// EncryptString writes; every other value, including 1, uses the format-1 scheme.
		/// </summary>
		private static byte[] DecryptString(byte[] data, string password)
		{
			var format = data[0];
			switch (format)
			{
				case 1:
					return DecryptFormat1(data, password);

				case 2:
					return DecryptFormat2(data, password);
			}
			return DecryptFormat1(data, password);
        }

		/// <summary>
		/// Splits the envelope into a 32-byte header, 32-byte salt, 64-byte wrapped key, 32-byte
		/// check hash and 32-byte check salt. Everything from offset 192 is the payload.
		/// </summary>
		private static byte[] DecryptFormat1(byte[] data, string password)
		{
			var header = new byte[32];
			var salt = new byte[32];
			var encryptedKey = new byte[64];
			var checkHash = new byte[32];
			var checkSalt = new byte[32];
			var offset = 0;
			System.Buffer.BlockCopy(data, offset, header, 0, header.Length);
			offset += header.Length;
			System.Buffer.BlockCopy(data, offset, salt, 0, salt.Length);
			offset += salt.Length;
			System.Buffer.BlockCopy(data, offset, encryptedKey, 0, encryptedKey.Length);
			offset += encryptedKey.Length;
			System.Buffer.BlockCopy(data, offset, checkHash, 0, checkHash.Length);
			offset += checkHash.Length;
			System.Buffer.BlockCopy(data, offset, checkSalt, 0, checkSalt.Length);
			offset += checkSalt.Length;
			var payload = new byte[data.Length - offset];
			System.Buffer.BlockCopy(data, offset, payload, 0, payload.Length);

			byte[] foundKey = null;
			// Tries five password variants, the password prefixed with 0 to 4 (for "pw": "0pw",
			// "1pw" and so on), each through PBKDF2 at 13242 iterations. A variant whose unwrap
			// throws is skipped. The first whose check hash (1132 iterations) matches is used; if
			// none matches, null is returned.
			for (int i = 0; i < 5; i++)
			{
				var passwordDeriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(i + password, salt, 13242);
				var passwordKey = passwordDeriveBytes.GetBytes(32);
				byte[] candidateKey;
				try
				{
					candidateKey = DecryptWithIV(encryptedKey, passwordKey);
				}
				catch (Exception)
				{
					continue;
				}
                var checkDeriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(candidateKey, checkSalt, 1132);
				var candidateCheck = checkDeriveBytes.GetBytes(32);
				if (ConstantTimeEquals(candidateCheck, checkHash))
				{
					foundKey = candidateKey;
					break;
				}
			}
			if (foundKey == null)
				return null;
			
			return DecryptWithIV(payload, foundKey);
		}

		/// <summary>
		/// Same layout as format 1, but the unprefixed password is derived once at 1021 iterations
		/// and the check hash uses 131. Any exception while unwrapping or checking returns null, as
		/// does a check-hash mismatch.
		/// </summary>
		private static byte[] DecryptFormat2(byte[] data, string password)
		{
            var header = new byte[32];
			var salt = new byte[32];
			var encryptedKey = new byte[64];
			var checkHash = new byte[32];
			var checkSalt = new byte[32];
			var offset = 0;
			System.Buffer.BlockCopy(data, offset, header, 0, header.Length);
			offset += header.Length;
			System.Buffer.BlockCopy(data, offset, salt, 0, salt.Length);
			offset += salt.Length;
			System.Buffer.BlockCopy(data, offset, encryptedKey, 0, encryptedKey.Length);
			offset += encryptedKey.Length;
			System.Buffer.BlockCopy(data, offset, checkHash, 0, checkHash.Length);
			offset += checkHash.Length;
			System.Buffer.BlockCopy(data, offset, checkSalt, 0, checkSalt.Length);
			offset += checkSalt.Length;
			var payload = new byte[data.Length - offset];
			System.Buffer.BlockCopy(data, offset, payload, 0, payload.Length);

            byte[] foundKey = null;
            byte[] key;
            using (var passwordDeriveBytes = new Rfc2898DeriveBytes(password, salt, 1021))
				key = passwordDeriveBytes.GetBytes(32);
			
			try
			{
                var candidateKey = DecryptWithIV(encryptedKey, key);
				byte[] candidateCheck;
				using (var checkDeriveBytes = new Rfc2898DeriveBytes(candidateKey, checkSalt, 131))
					candidateCheck = checkDeriveBytes.GetBytes(32);
				if (ConstantTimeEquals(candidateCheck, checkHash))
					foundKey = candidateKey;
			}
			catch (Exception)
			{
				return null;
			}
			if (foundKey == null)
				return null;
			return DecryptWithIV(payload, foundKey);
		}

		/// <summary>
		/// Output is the fresh 16-byte IV followed by CBC ciphertext, the layout DecryptWithIV
		/// splits apart.
		/// </summary>
		private static byte[] EncryptWithIV(byte[] data, byte[] key)
		{
            using (var rijndael = new System.Security.Cryptography.RijndaelManaged())
			{
				rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
				rijndael.KeySize = 256;
				rijndael.GenerateIV();
				using (var encryptor = rijndael.CreateEncryptor(key, rijndael.IV))
				using (var memoryStream = new System.IO.MemoryStream())
                using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
				{
					memoryStream.Write(rijndael.IV, 0, rijndael.IV.Length);
					cryptoStream.Write(data, 0, data.Length);
					cryptoStream.FlushFinalBlock();
					return memoryStream.ToArray();
				}
			}
        }

        /// <summary>
        /// Encrypts the data under a new random 32-byte key, then wraps that key under a PBKDF2 key
        /// from the password at 1021 iterations. Iterations and field order, with the check hash
        /// before the check salt, match what DecryptFormat2 reads.
        /// </summary>
        private static byte[] EncryptString(byte[] data, string password)
		{
			byte[] salt = GenerateRandomBytes(32), checkSalt = GenerateRandomBytes(32), passwordKey;
			const int Iterations = 1021;
            using (var passwordDeriveBytes = new Rfc2898DeriveBytes(password, salt, Iterations))
				passwordKey = passwordDeriveBytes.GetBytes(32);

			var key = GenerateRandomBytes(32);

			var encryptedKey = EncryptWithIV(key, passwordKey);
            var payload = EncryptWithIV(data, key);
			byte[] checkHash;
			using (var checkDeriveBytes = new Rfc2898DeriveBytes(key, checkSalt, 131))
				checkHash = checkDeriveBytes.GetBytes(32);
			byte[] header = new byte[32];
			// Only the first header byte is set and the other 31 stay zero. The 2 routes
			// decryption to DecryptFormat2.
			header[0] = 2;
			// The fixed part is 32 + 32 + 64 + 32 + 32 = 192 bytes, followed by the payload.
			var result = new byte[header.Length + salt.Length + encryptedKey.Length + checkHash.Length + checkSalt.Length + payload.Length];
			var offset = 0;
			System.Buffer.BlockCopy(header, 0, result, offset, header.Length);
			offset += header.Length;
			System.Buffer.BlockCopy(salt, 0, result, offset, salt.Length);
			offset += salt.Length;
			System.Buffer.BlockCopy(encryptedKey, 0, result, offset, encryptedKey.Length);
			offset += encryptedKey.Length;
			System.Buffer.BlockCopy(checkHash, 0, result, offset, checkHash.Length);
			offset += checkHash.Length;
			System.Buffer.BlockCopy(checkSalt, 0, result, offset, checkSalt.Length);
			offset += checkSalt.Length;
			System.Buffer.BlockCopy(payload, 0, result, offset, payload.Length);

			return result;
		}
	}
}
