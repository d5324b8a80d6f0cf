using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using App;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// G2: the shared-passphrase and certificate security providers and their registry.
	/// </summary>
	[Collection("Program")]
	public class SecurityProviderTests
	{
		private sealed class DataSourceContext : ConnectionContext2
		{
			public Guid ID { get; } = Guid.NewGuid();
		}

		private static T WithInput<T>(string input, Func<T> action)
		{
			TextReader stdin = Console.In;
			TextWriter stdout = Console.Out, stderr = Console.Error;
			Console.SetIn(new StringReader(input));
			Console.SetOut(new StringWriter());
			Console.SetError(new StringWriter());
			try
			{
				return action();
			}
			finally
			{
				Console.SetIn(stdin);
				Console.SetOut(stdout);
				Console.SetError(stderr);
			}
		}

		[Fact]
		public void SharedPassphraseConfigurationAcceptsOnlyItsPassphrase()
		{
			var context = new DataSourceContext();
			string configuration = ObjectSerializer.Serialize(new SharedPasswordSecurityProviderConfiguration("open sesame"));
			var provider = new SharedPasswordSecurityProvider2();

			Assert.True(provider.ValidateConfiguration(context, new SharedPasswordProviderSettings(context, "open sesame", configuration)));
			Assert.False(provider.ValidateConfiguration(context, new SharedPasswordProviderSettings(context, "wrong", configuration)));
		}

		[Fact]
		public void SharedPassphraseEncryptsEntriesAndKeepsCutOnesAsTheyAre()
		{
			var context = new DataSourceContext();
			string configuration = ObjectSerializer.Serialize(new SharedPasswordSecurityProviderConfiguration("open sesame"));
			var provider = (SecurityProviderBase)SecurityProviderRegistry.CreateProvider("SharedPasswordSecurityProvider2");

			Assert.False(WithInput("wrong\nwrong\nwrong\n", () => provider.ValidatePassphrase(context, configuration)));
			Assert.True(WithInput("wrong\nopen sesame\n", () => provider.ValidatePassphrase(context, configuration)));

			var entry = new Connection { Name = "server01" };
			string stored = provider.EncryptConnection(context, entry);
			Assert.DoesNotContain("server01", stored);

			// A new instance finds the passphrase kept in the keychain.
			var reopened = new SharedPasswordSecurityProvider2();
			Assert.True(WithInput(string.Empty, () => reopened.ValidatePassphrase(context, configuration)));
			Assert.Contains("server01", reopened.DecryptValue(context, entry.ID, stored));

			// A cut payload can't be decrypted (a changed last byte may still leave a valid padding): it is kept as it is.
			byte[] payload = Convert.FromBase64String(stored);
			string cut = Convert.ToBase64String(payload, 0, payload.Length - 1);
			Assert.Equal(cut, reopened.DecryptValue(context, entry.ID, cut));
		}

		[Fact]
		public void CertificateProviderEncryptsWithTheKeychainCertificate()
		{
			X509Certificate2 certificate = CertificateHelper.CreateSelfSignedCertificate(new Daldevel.Crypto.SelfSignedCertProperties { Name = "rdm-provider-test", KeySize = Daldevel.Crypto.CertificateKeySize.ck1024 });
			Security.SecKeyChain.Add(new Security.SecRecord(Security.SecIdentity.Import(certificate)));
			var context = new DataSourceContext();
			var provider = (CertificateSecurityProvider)SecurityProviderRegistry.CreateProvider("Certificate");

			SecurityProviderConfigurationBase configuration = WithInput(certificate.Thumbprint + "\n", () => provider.GetProviderContext(context));
			var reopened = new CertificateSecurityProvider();
			Assert.True(reopened.CheckPassphrase(context, configuration.Configuration));

			var entry = new Connection { Name = "server02" };
			string stored = provider.EncryptConnection(context, entry);
			Assert.DoesNotContain("server02", stored);
			Assert.Contains("server02", reopened.DecryptValue(context, entry.ID, stored));

			string unknown = ObjectSerializer.Serialize(new CertificateSecurityProviderConfiguration { Thumbprint = "00112233445566778899AABBCCDDEEFF00112233" });
			Assert.False(WithInput(string.Empty, () => new CertificateSecurityProvider().CheckPassphrase(context, unknown)));
		}

		[Fact]
		public void CertificateProviderDoesNotSaveEntriesInClearWithoutItsCertificate()
		{
			var provider = new CertificateSecurityProvider { CertificateConfiguration = new CertificateSecurityProviderConfiguration { Thumbprint = "00112233445566778899AABBCCDDEEFF00112233" } };

			Assert.Throws<System.Security.Cryptography.CryptographicException>(() => provider.EncryptConnection(new DataSourceContext(), new Connection { Name = "server04" }));
		}

		[Fact]
		public void RegistrySelectsAndCreatesProviders()
		{
			SecurityProviderRegistry.ResetCachedProviderName();

			Assert.IsType<LocalSecurityProvider>(SecurityProviderRegistry.CurrentSecurityProvider);
			Assert.NotSame(SecurityProviderRegistry.GetProviderByName("Shared passphrase"), SecurityProviderRegistry.CreateProvider("Shared passphrase"));
			Assert.IsType<SharedPasswordSecurityProvider>(SecurityProviderRegistry.CreateProvider("Shared passphrase"));
			Assert.Throws<Exception>(() => SecurityProviderRegistry.CreateProvider("Nope"));
		}
	

		[Fact]
		public void LegacySharedPassphraseIsKeptInTheKeychainAndEncryptsEntries()
		{
			var context = new DataSourceContext();
			string configuration = ObjectSerializer.Serialize(new SharedPasswordSecurityProviderConfigurationLegacy(SharedPasswordSecurityProvider.EncryptPassphrase("legacy pass")));
			var provider = new SharedPasswordSecurityProvider();

			Assert.False(WithInput("wrong\n", () => provider.CheckPassphrase(context, configuration)));
			new SharedPasswordSecurityProvider3(context, "legacy pass", configuration).CheckPassphrase();
			Assert.True(WithInput(string.Empty, () => provider.CheckPassphrase(context, configuration)));

			var entry = new Connection { Name = "server03" };
			string stored = provider.EncryptConnection(context, entry);
			Assert.DoesNotContain("server03", stored);
			Assert.Contains("server03", new SharedPasswordSecurityProvider { Passphrase = provider.Passphrase }.DecryptValue(context, entry.ID, stored));
		}
	}
}
