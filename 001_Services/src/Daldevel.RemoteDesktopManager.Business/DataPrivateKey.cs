using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// A private key given to an SSH session: its content or its file, and its pass phrase.
	/// </summary>
	[Serializable]
	public class DataPrivateKey
	{
		/// <summary>
		/// Where the key is read from.
		/// </summary>
		public PrivateKeyType PrivateKeyType { get; set; }

		/// <summary>
		/// Key content (OpenSSH or PuTTY format).
		/// </summary>
		public string PrivateKeyData { get; set; }

		/// <summary>
		/// Key file.
		/// </summary>
		public string PrivateKeyFileName { get; set; }

		/// <summary>
		/// Pass phrase of the key.
		/// </summary>
		public string PrivateKeyPassPhrase { get; set; }
	}
}
