using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using App;
using Daldevel.Crypto;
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
			X509Certificate2 certificate = CertificateHelper.CreateSelfSignedCertificate(new SelfSignedCertProperties { Name = "rdm-helper-test" });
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
			TextWriter stdout = Console.Out;
			Console.SetOut(new StringWriter());
			try
			{
				Assert.True(CertificateHelper.IsValidDistinguishedName("CN=server01, O=Daldevel, C=CA"));
				Assert.False(CertificateHelper.IsValidDistinguishedName("CN=server01, =broken"));
			}
			finally
			{
				Console.SetOut(stdout);
			}
		}
	}
}
