namespace App
{
	/// <summary>
	/// Encryption, hashing and encrypted configuration values, as the services offer them.
	/// </summary>
	public interface ICryptoService
	{
		/// <summary>Encrypts bytes with the built-in key (base64).</summary>
		string Encrypt(byte[] data);

		/// <summary>Encrypts a text with the built-in key (base64).</summary>
		string Encrypt(string value);

		/// <summary>Salted hash of a text.</summary>
		string Hash(string value);

		/// <summary>Decrypts bytes encrypted with a key.</summary>
		byte[] Decrypt(byte[] data, string key);

		/// <summary>Decrypts a text encrypted with a key.</summary>
		string Decrypt(string text, string key);

		/// <summary>Encrypts a text with a key and a salt.</summary>
		string EncryptWithKey(string text, string key, string salt);

		/// <summary>Encrypts bytes with a key and a salt.</summary>
		byte[] EncryptWithKey(byte[] text, string key, string salt);

		/// <summary>Encrypts a text with a key.</summary>
		string EncryptData(string input, string key);

		/// <summary>Encrypts a stream with a key.</summary>
		System.IO.Stream EncryptData(System.IO.Stream input, string key);

		/// <summary>Decrypts a text encrypted with a key and a salt.</summary>
		string DecryptData(string input, string key, string salt);

		/// <summary>Decrypts bytes encrypted with a key and a salt.</summary>
		byte[] DecryptData(byte[] input, string key, string salt);

		/// <summary>A new random key.</summary>
		byte[] GenerateKey();

		/// <summary>Reads a named configuration value.</summary>
		T DeserializeConfig<T>(string name, bool useEncryption, string key = null);

		/// <summary>Writes a named configuration value.</summary>
		void SetConfigValue(string name, object value, string key, bool useEncryption);
	}
}
