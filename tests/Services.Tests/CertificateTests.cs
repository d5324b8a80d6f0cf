using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using App;
using Daldevel.Crypto;
using Rebex.Net;
using Rebex.Security.Certificates;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// G4: certificates: create, find, export and distinguished names.
	/// </summary>
	[Collection("Program")]
	public class CertificateTests
	{
		private readonly ProgramFixture program;

		public CertificateTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void SelfSignedCertificateIsFoundAndExportedToPfx()
		{
			X509Certificate2 certificate = CertificateHelper.CreateSelfSignedCertificate(new SelfSignedCertProperties { Name = "rdm-helper-test", KeySize = CertificateKeySize.ck1024 });
			using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadWrite);
				store.Add(certificate);
				try
				{
					Assert.True(CertificateHelper.CertificateExists(certificate.Thumbprint, StoreName.My, StoreLocation.CurrentUser));
					Assert.False(CertificateHelper.CertificateExists("00112233445566778899AABBCCDDEEFF00112233", StoreName.My, StoreLocation.CurrentUser));
				}
				finally
				{
					store.Remove(certificate);
				}
			}
			Assert.True(certificate.HasPrivateKey);

			string file = Path.Combine(program.Home, "exported.pfx");
			CertificateHelper.ExportCertificate(certificate, file, "pfx-pass");
			var exported = new X509Certificate2(file, "pfx-pass");
			Assert.Equal(certificate.Thumbprint, exported.Thumbprint);
			Assert.True(exported.HasPrivateKey);
		}

		[Fact]
		public void DistinguishedNameIsValidated()
		{
			TextWriter stdout = Console.Out, stderr = Console.Error;
			Console.SetOut(new StringWriter());
			Console.SetError(new StringWriter());
			try
			{
				Assert.True(CertificateHelper.IsValidDistinguishedName("CN=server01, O=Daldevel, C=CA"));
				Assert.False(CertificateHelper.IsValidDistinguishedName("CN=server01, =broken"));
			}
			finally
			{
				Console.SetOut(stdout);
				Console.SetError(stderr);
			}
		}
	

		/// <summary>What the program's TLS verifier answers for the chain a server presents with this certificate.</summary>
		private static TlsCertificateAcceptance Verify(X509Certificate2 serverCertificate)
		{
			return new TlsCertificateVerifier().Verify(null, "localhost", new CertificateChain(new Certificate(serverCertificate)));
		}

		[Fact]
		public void TlsServerCertificateIsVerified()
		{
			X509Certificate2 trusted = CertificateHelper.CreateSelfSignedCertificate(new SelfSignedCertProperties { Name = "localhost", KeySize = CertificateKeySize.ck1024 });
			X509Certificate2 expired = CertificateHelper.CreateSelfSignedCertificate(new SelfSignedCertProperties { Name = "localhost", KeySize = CertificateKeySize.ck1024, ValidFrom = DateTime.UtcNow.AddDays(-10), ValidTo = DateTime.UtcNow.AddDays(-1) });
			Assert.Equal(TlsCertificateAcceptance.Other, Verify(trusted));
			X509Certificate2 root = new X509Certificate2(trusted.RawData), expiredRoot = new X509Certificate2(expired.RawData);
			using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadWrite);
				store.Add(root);
				store.Add(expiredRoot);
				try
				{
					Assert.Equal(TlsCertificateAcceptance.Accept, Verify(trusted));
					Assert.Equal(TlsCertificateAcceptance.Other, Verify(expired));
				}
				finally
				{
					store.Remove(root);
					store.Remove(expiredRoot);
				}
			}
		}
	}
}
