/*
 * Protects connection data with a per-connection shared passphrase kept in the keychain.
 * StorePassphrase saves it under the connection ID and the current user's data key, and
 * GetPassphraseFromCache reads it back under the same pair, lazily and under a lock, into the
 * Passphrase property. The cipher password is the Protect form of the passphrase from
 * ToProtectedSecureString, both for content and for the stamp that EncryptPassphrase builds and
 * VerifyPassphrase checks. CheckPassphrase clears the cached value, reloads it, and falls back to
 * prompting when the stamp does not verify.
 */
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using System.Security.Cryptography;
using System.Security;
using Daldevel.Utils;

namespace App
{
	public sealed class SharedPasswordSecurityProvider : SecurityProviderBase
	{
		private readonly object syncRoot = new object();

		public SharedPasswordSecurityProvider()
		{

		}

		public class KeyData
		{
			public KeyData()
			{
				this.PassphraseOld = String.Empty;
			}
		
			/// <summary>
			/// Reads the protected SafePassphraseData, falling back to the plain value stored under
			/// the Passphrase element when no protected value exists; writing stores the protected
			/// form, or an empty string for empty input.
			/// </summary>
			[XmlIgnore]
			public String PassphraseData
			{
				get
				{
					if (string.IsNullOrEmpty(this.SafePassphraseData))
						return this.PassphraseOld;
					
					return Diagnostics2.Crypto.Unprotect(this.SafePassphraseData, GetHash());
				}

				set
				{
					if (string.IsNullOrEmpty(value))
					{
						SafePassphraseData = string.Empty;
					}
					else
					{
						SafePassphraseData = Diagnostics2.Crypto.Protect(value, GetHash());
					}
				}
			}

			[XmlElement("Passphrase")]
			public String PassphraseOld { get; set; }

			public String SafePassphraseData { get; set; }
			
			public bool ShouldSerializePassphrase()
			{
				return false;
			}

		}

		private static string GetHash()
		{
			return StringTable.DecodeString(28049);
		}

		public static string ProviderName
		{
			get
			{
				return StringTable.DecodeString(28003);
			}
		}

		public SecureString AlwaysPromptForPassphrase { get; set; }

		public override string HelpText
		{
			get
			{
				return LabelSource.lblHelp_SharedPasswordSecurityProvider;
			}
		}
		public override string Name
		{
			get
			{
				return ProviderName;
			}
		}

		public override bool IsPassphraseSupported
		{
			get
			{
				return true;
			}
		}

		public SecureString Passphrase { get; set; }


		/// <summary>
		/// Builds the stamp: a fixed decoded string encrypted with the protected passphrase and the
		/// empty GUID, which VerifyPassphrase decrypts and compares against the same string.
		/// </summary>
		public static string EncryptPassphrase(string passphrase)
		{
			return Diagnostics2.Crypto.Encrypt(StringTable.DecodeString(28038), ToProtectedSecureString(passphrase).FromSecureString(), Guid.Empty.ToString());
		}

		public static SecureString ToProtectedSecureString(string passphrase)
		{
			return Diagnostics2.Crypto.Protect(passphrase, GetHash()).ToSecureString();
		}


		public static bool StorePassphrase(ConnectionContext2 connection, String password)
		{
			string entID = connection.ID.ToString();
			string providerHash = Diagnostics2.CurrentUserScope.DataKey;
			var data = new SharedPasswordSecurityProvider.KeyData();
				data.PassphraseData = password;

			return KeychainAccess.SaveSerialized(entID, providerHash, data, connection.ID.ToString());
		}

		/// <summary>
		/// Any empty input or decryption failure gives false. The password has to be the protected
		/// form, as GetPassphraseFromCache returns it, for the stamp to match.
		/// </summary>
		public static bool VerifyPassphrase(String connectionCode, SecureString password)
		{
			if (string.IsNullOrEmpty(connectionCode) || password.IsNullOrEmpty())
				return false;

			try
			{
				return Diagnostics2.Crypto.Decrypt(connectionCode, password.FromSecureString(), Guid.Empty.ToString()) ==
				       StringTable.DecodeString(28038);
			}
			catch
			{
				return false;
			}
		}

		public override SecurityProviderConfigurationBase GetProviderContext(ConnectionContext2 item)
		{
			return ApplicationHost.SecurityProviderService.GetSharedPasswordContext(this, item);
		}

		public override string DecryptValue(ConnectionContext2 item, Guid convert_GUID, string code)
		{
			if (string.IsNullOrEmpty(code))
				return code;
			if (IsDataPacket(code))
				return code;

			try
			{
				return Diagnostics2.Crypto.Decrypt(code, GetPassphraseFromCache(item).FromSecureString(), convert_GUID.ToString());
			}
			catch
			{
				return code;
			}
		}


		public override string EncryptConnection(ConnectionContext2 context, Connection item)
		{
			string safe = ObjectSerializer.SerializeToString(item);
			return Diagnostics2.Crypto.Encrypt(safe, GetPassphraseFromCache(context).FromSecureString(), item.ID.ToString());
		}

		public override bool CheckPassphrase(ConnectionContext2 item, string code)
		{
			// Clearing first forces a fresh keychain read, so a passphrase saved since the last
			// load is picked up.
			EmptyCache();
			if (string.IsNullOrEmpty(code))
			{
				return false;
			}

			var pass = GetPassphraseFromCache(item);

			// The stamp check reads the legacy configuration type; only PassphraseStamp is used
			// from it here.
			var configuration = ObjectSerializer.Deserialize<SharedPasswordSecurityProviderConfigurationLegacy>(code, false);

			if (VerifyPassphrase(configuration.PassphraseStamp, pass))
				return true;

			return ApplicationHost.SecurityProviderService.PromptPassphrase(this, item, configuration, true);
		}

		public override bool HasPassphrase(ConnectionContext2 item, SecurityProviderConfigurationBase status)
		{
			return !this.Passphrase.IsNullOrEmpty();
		}

		/// <summary>
		/// Double-checked: the unlocked read serves the common cached case, and the locked read
		/// stops two threads from both loading the keychain. A missing entry or an error returns
		/// null and caches nothing, so the next call tries again.
		/// </summary>
		private SecureString GetPassphraseFromCache(ConnectionContext2 item)
		{
			if (!this.Passphrase.IsNullOrEmpty())
			{
				return this.Passphrase;
			}

			lock (syncRoot)
			{
				if (!this.Passphrase.IsNullOrEmpty())
				{
					return this.Passphrase;
				}

				try
				{
					var data = KeychainAccess.ReadPasswordAs<SharedPasswordSecurityProvider.KeyData>(item.ID.ToString(), Diagnostics2.CurrentUserScope.DataKey, null);
					if (data == null)
						return null;

					this.Passphrase = ToProtectedSecureString(data.PassphraseData);

					return this.Passphrase;
				}
				catch (Exception ex)
				{
					Diagnostics2.DebugLogger.HandleError(ex);
					return null;
				}
			}
		}

		private void EmptyCache()
		{
			this.Passphrase = null;
		}

	}
}
