using System;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Services the data sources and security providers get from the host: the current data source, the
	/// provider settings, encryption, and the prompts that set up or unlock a security provider.
	/// </summary>
	public static class ApplicationHost
	{
		/// <summary>The current data source.</summary>
		public static DataSourceBase CurrentDataSource => ConnectionService2.CurrentDataSource;

		/// <summary>Database defaults.</summary>
		public static class Database
		{
			/// <summary>ID of the default repository (the empty GUID, as text).</summary>
			public static string DefaultRepositoryID => Guid.Empty.ToString();
		}

		/// <summary>Host helpers.</summary>
		public static class Instance
		{
			/// <summary>The host part of a "host", "host:port" or "[address]:port" value.</summary>
			public static string GetIPConnectionHost(string host)
			{
				if (string.IsNullOrEmpty(host))
					return host;
				host = host.Trim();
				if (host.StartsWith("[", StringComparison.Ordinal))
				{
					int end = host.IndexOf(']');
					return end > 0 ? host.Substring(1, end - 1) : host.Trim('[');
				}
				IPAddress address;
				if (IPAddress.TryParse(host, out address))
					return host;
				int colon = host.LastIndexOf(':');
				return colon > 0 && host.IndexOf(':') == colon ? host.Substring(0, colon) : host;
			}
		}

		/// <summary>Settings of the security providers.</summary>
		public static class ProviderSettings
		{
			private static object macWindowsAuthentication;

			/// <summary>Whether the program runs on macOS.</summary>
			public static bool RunningInMac => Directory.Exists("/System/Library/CoreServices") && File.Exists("/System/Library/CoreServices/SystemVersion.plist");

			/// <summary>The Windows authentication set up on macOS, or null.</summary>
			public static object MacWindowsAuthentication
			{
				get { return macWindowsAuthentication; }
				internal set { macWindowsAuthentication = value; }
			}

			/// <summary>Whether the profiler times operations of the given level.</summary>
			public static bool IsActivated(ProfilerLevel level)
			{
				return level != ProfilerLevel.None && level <= Profiler.Level;
			}
		}

		/// <summary>Encrypts provider secrets with a key.</summary>
		public static class CryptoHelper
		{
			/// <summary>Encrypts a text with a key.</summary>
			public static string Encrypt(string text, string key)
			{
				return App.CryptoHelper.Encrypt(text, key);
			}

			/// <summary>Decrypts a text encrypted by <see cref="Encrypt"/>.</summary>
			public static string Decrypt(string text, string key)
			{
				return App.CryptoHelper.Decrypt(text, key);
			}
		}

		/// <summary>
		/// Sets up and unlocks security providers; the passphrases and certificate are asked in the console.
		/// </summary>
		public static class SecurityProviderService
		{
			private const int Attempts = 3;

			private static string AskNewPassphrase()
			{
				string passphrase = Diagnostics2.Dialogs.PromptForPassword("New passphrase", null);
				if (string.IsNullOrEmpty(passphrase))
					return null;
				if (Diagnostics2.Dialogs.PromptForPassword("Confirm passphrase", null) != passphrase)
				{
					Diagnostics2.Dialogs.ShowError("The passphrases do not match.");
					return null;
				}
				return passphrase;
			}

			private static SecureString ToSecure(string text)
			{
				SecureString secure = new SecureString();
				foreach (char c in text ?? string.Empty)
					secure.AppendChar(c);
				secure.MakeReadOnly();
				return secure;
			}

			/// <summary>
			/// Sets up the shared passphrase of a data source: asks a new passphrase and builds the
			/// configuration (master key encrypted with it); null when cancelled.
			/// </summary>
			public static SecurityProviderConfigurationBase CreateNew(SharedPasswordSecurityProvider2 provider, ConnectionContext2 context)
			{
				string passphrase = AskNewPassphrase();
				if (passphrase == null)
					return null;
				SharedPasswordSecurityProviderConfiguration configuration = new SharedPasswordSecurityProviderConfiguration(passphrase);
				SharedPasswordProviderSettings settings = new SharedPasswordProviderSettings(context, passphrase, ObjectSerializer.Serialize(configuration));
				provider.VerifyMasterkey(configuration, ToSecure(settings.Passphrase), true);
				provider.Passphrase = ToSecure(settings.Passphrase);
				return settings;
			}

			/// <summary>
			/// Asks the passphrase of a data source until it opens its master key (three tries); with
			/// <paramref name="remember"/> it is kept in the keychain. True when unlocked.
			/// </summary>
			public static bool GetNewPasswordForSecurityProvider(SharedPasswordSecurityProvider2 provider, ConnectionContext2 context, SharedPasswordSecurityProviderConfiguration configuration, bool remember)
			{
				for (int attempt = 0; attempt < Attempts; attempt++)
				{
					string passphrase = Diagnostics2.Dialogs.PromptForPassword("Passphrase", null);
					if (string.IsNullOrEmpty(passphrase))
						return false;
					string stretched = Convert.ToBase64String(App.CryptoHelper.StretchPassword(passphrase));
					SecureString secure = ToSecure(stretched);
					if (provider.VerifyMasterkey(configuration, secure, true))
					{
						provider.Passphrase = secure;
						if (remember)
							SharedPasswordSecurityProvider2.SaveProtectedKey(context, stretched);
						return true;
					}
					Diagnostics2.Dialogs.ShowError("Wrong passphrase.");
				}
				return false;
			}

			/// <summary>
			/// Sets up the legacy shared passphrase of a data source: asks a new passphrase, keeps it and
			/// builds the configuration (its stamp); null when cancelled.
			/// </summary>
			public static SecurityProviderConfigurationBase GetSharedPasswordContext(SharedPasswordSecurityProvider provider, ConnectionContext2 context)
			{
				string passphrase = AskNewPassphrase();
				if (passphrase == null)
					return null;
				SharedPasswordSecurityProviderConfigurationLegacy configuration = new SharedPasswordSecurityProviderConfigurationLegacy(SharedPasswordSecurityProvider.EncryptPassphrase(passphrase));
				SharedPasswordSecurityProvider.StorePassphrase(context, passphrase);
				provider.Passphrase = SharedPasswordSecurityProvider.ToProtectedSecureString(passphrase);
				return new SecurityProviderConfigurationBase(context, true, ObjectSerializer.Serialize(configuration));
			}

			/// <summary>
			/// Asks the legacy shared passphrase until it matches the stamp (three tries); with
			/// <paramref name="remember"/> it is kept in the keychain. True when unlocked.
			/// </summary>
			public static bool PromptPassphrase(SharedPasswordSecurityProvider provider, ConnectionContext2 context, SharedPasswordSecurityProviderConfigurationLegacy configuration, bool remember)
			{
				for (int attempt = 0; attempt < Attempts; attempt++)
				{
					string passphrase = Diagnostics2.Dialogs.PromptForPassword("Passphrase", null);
					if (string.IsNullOrEmpty(passphrase))
						return false;
					SecureString secure = SharedPasswordSecurityProvider.ToProtectedSecureString(passphrase);
					if (SharedPasswordSecurityProvider.VerifyPassphrase(configuration.PassphraseStamp, secure))
					{
						provider.Passphrase = secure;
						if (remember)
							SharedPasswordSecurityProvider.StorePassphrase(context, passphrase);
						return true;
					}
					Diagnostics2.Dialogs.ShowError("Wrong passphrase.");
				}
				return false;
			}

			/// <summary>
			/// Reads the shared-passphrase settings of a server's data source: true when the provider's passphrase
			/// opens their master key; otherwise, with <paramref name="prompt"/>, the passphrase is asked.
			/// </summary>
			public static bool ReadServerSettings(ConnectionIdResolver securityProvider, ConnectionContext2 context, SharedPasswordSecurityProviderConfiguration configuration, bool prompt)
			{
				SharedPasswordSecurityProvider2 provider = securityProvider as SharedPasswordSecurityProvider2;
				if (provider == null || configuration == null)
					return false;
				if (provider.VerifyMasterkey(configuration, provider.Passphrase, true))
					return true;
				return prompt && GetNewPasswordForSecurityProvider(provider, context, configuration, false);
			}

			/// <summary>
			/// Reads the legacy shared-passphrase settings of a server's data source: true when the provider's
			/// passphrase matches their stamp; otherwise, with <paramref name="prompt"/>, the passphrase is asked.
			/// </summary>
			public static bool ReadLegacyServerSettings(ConnectionIdResolver securityProvider, ConnectionContext2 context, SharedPasswordSecurityProviderConfigurationLegacy configuration, bool prompt)
			{
				SharedPasswordSecurityProvider provider = securityProvider as SharedPasswordSecurityProvider;
				if (provider == null || configuration == null)
					return false;
				if (provider.Passphrase != null && SharedPasswordSecurityProvider.VerifyPassphrase(configuration.PassphraseStamp, provider.Passphrase))
					return true;
				return prompt && PromptPassphrase(provider, context, configuration, false);
			}

			/// <summary>
			/// Sets up the certificate of a data source: asks the thumbprint of a certificate in the keychain
			/// and encrypts a new key with it; null when cancelled or not found.
			/// </summary>
			public static SecurityProviderConfigurationBase GetCertificateContext(CertificateSecurityProvider provider, ConnectionContext2 context)
			{
				string thumbprint = Diagnostics2.Dialogs.ReadText("Certificate thumbprint:");
				if (string.IsNullOrWhiteSpace(thumbprint))
					return null;
				CertificateSecurityProviderConfiguration configuration = new CertificateSecurityProviderConfiguration { Thumbprint = thumbprint.Replace(" ", string.Empty).ToUpperInvariant() };
				X509Certificate2 certificate = CertificateSecurityProvider.FindCertificate(configuration);
				if (certificate == null)
				{
					Diagnostics2.Dialogs.ShowError(string.Format(Messages.UnableToFindCertificateThumbprint, configuration.Thumbprint));
					return null;
				}
				byte[] key = new byte[32];
				using (RandomNumberGenerator random = RandomNumberGenerator.Create())
					random.GetBytes(key);
				configuration.Hash = CertificateSecurityProvider.EncryptWithCertificate(key, certificate);
				provider.CertificateConfiguration = configuration;
				provider.SecureKey = ToSecure(Convert.ToBase64String(key));
				return new SecurityProviderConfigurationBase(context, true, ObjectSerializer.Serialize(configuration));
			}
		}
	}
}
