using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.Crypto;
using Daldevel.RemoteDesktopManager.Business;
using VendorServices;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// H1: a GoTo Assist session opened from the account's token (the services' stand-in behind the proxy option);
	/// H2: the validation code mailed through an SMTP server; H4: documents and site images downloaded over HTTP.
	/// </summary>
	[Collection("Program")]
	public class GoToMailDownloadsTests
	{
		private readonly ProgramFixture program;

		public GoToMailDownloadsTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>Serves the given files over HTTP on 127.0.0.1; anything else is not found.</summary>
		private static HttpListener ServeFiles(int port, Dictionary<string, byte[]> files)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext context = listener.GetContext();
						byte[] data;
						if (files.TryGetValue(context.Request.Url.AbsolutePath, out data))
							context.Response.OutputStream.Write(data, 0, data.Length);
						else
							context.Response.StatusCode = 404;
						context.Response.Close();
					}
				}
				catch (Exception)
				{
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		[Fact]
		public void GoToAssistSessionOpensFromTheAccountsToken()
		{
			const string Account = "helpdesk@corp.example";
			var certificates = new[] { "authentication.logmeininc.com", "api.goto.com", "assist.stream" }.ToDictionary(h => h, h => CertificateHelper.CreateSelfSignedCertificate(new SelfSignedCertProperties { Name = h, KeySize = CertificateKeySize.ck2048 }));
			string bin = Path.Combine(program.Home, "bin"), opened = Path.Combine(program.Home, "opened.txt"), path = Environment.GetEnvironmentVariable("PATH");
			Directory.CreateDirectory(bin);
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
			Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			// Mono's TLS trusts the roots of the user's new-format store (the one cert-sync fills), not X509Store's Root.
			object roots = Type.GetType("Mono.Security.X509.X509StoreManager, Mono.Security").GetProperty("NewCurrentUser").GetValue(null);
			roots = roots.GetType().GetProperty("TrustedRoot").GetValue(roots);
			Type monoCertificate = Type.GetType("Mono.Security.X509.X509Certificate, Mono.Security");
			var trusted = certificates.Values.Select(c => Activator.CreateInstance(monoCertificate, c.RawData)).ToList();
			using (var server = new GoToServer(h => certificates[h]))
			{
				trusted.ForEach(c => roots.GetType().GetMethod("Import", new[] { monoCertificate }).Invoke(roots, new[] { c }));
				var settings = OptionManager.CurrentOption.DefaultProxy;
				settings.ProxySettingType = ProxySettingType.Custom;
				settings.Address = "127.0.0.1";
				settings.Port = server.Port;
				OptionManager.SaveOptions(false);
				Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
				try
				{
					OptionManager.ApplyRuntimeSettings();
					server.AddAccount("rt-first", Account, "c-100", "Corp", "pc-1", "pc-2", "pc-3");
					var entry = Guid.NewGuid();

					string accessToken = GoToAssistService.GetAccessToken("secret", Account, "rt-first", entry);
					Assert.NotEmpty(accessToken);
					Assert.Contains(entry + "=" + server.RefreshTokenOf(Account), OptionManager.CurrentOptionExtension.RefreshTokens);
					Assert.Equal("Corp", GoToAssistService.GetCompanies(accessToken).Single().CompanyName);
					Assert.Equal(new[] { "pc-1", "pc-2", "pc-3" }, GoToAssistService.GetMachines("c-100", accessToken).Select(m => m.MachineName));

					Console.SetIn(new StringReader("session-pw\n"));
					GoToAssistService.OpenAssistSession("secret", Account, "c-100", GoToAssistOpenSessionModes.OpenSession, server.RefreshTokenOf(Account), entry);
					for (int i = 0; i < 50 && !File.Exists(opened); i++)
						Thread.Sleep(100);
					string session = server.Sessions.Single(s => s.Value == "session-pw").Key;
					Assert.Equal(session, File.ReadAllLines(opened)[0]);

					Console.SetIn(new StringReader(string.Empty));
					Assert.Empty(GoToAssistService.GetAccessToken("secret", Account, "rt-first", entry));
					Assert.Empty(GoToAssistService.GetCompanies("not-a-token"));
				}
				finally
				{
					Environment.SetEnvironmentVariable("PATH", path);
					OptionManager.CurrentOption.DefaultProxy.ProxySettingType = ProxySettingType.NoProxy;
					OptionManager.SaveOptions(false);
					WebRequest.DefaultWebProxy = proxy;
					trusted.ForEach(c => roots.GetType().GetMethod("Remove", new[] { monoCertificate }).Invoke(roots, new[] { c }));
				}
			}
		}

		[Fact]
		public void ValidationCodeIsMailedThroughTheSmtpServer()
		{
			int port = FreePort();
			string maildir = Path.Combine(program.Home, "maildir");
			var facade = new SecurityFacade();
			using (Process smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + maildir) { UseShellExecute = false }))
			{
				try
				{
					for (int i = 0; i < 100 && !Directory.Exists(Path.Combine(maildir, "new")); i++)
						Thread.Sleep(100);
					Thread.Sleep(500);

					Assert.True(facade.ValidateCredentials("127.0.0.1", port, false, null, null, "rdm@mail.example", "admin@mail.example", "482913"));
					string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(maildir, "new")).Single());
					Assert.Contains("From: rdm@mail.example", mail);
					Assert.Contains("To: admin@mail.example", mail);
					Assert.Contains("Subject: Remote Desktop Manager", mail);
					Assert.Contains("Your validation code is 482913", mail);

					Assert.False(facade.ValidateCredentials("127.0.0.1", port, false, null, null, "rdm@mail.example", string.Empty, "482913"));
				}
				finally
				{
					smtp.Kill();
				}
			}
			Assert.Throws<SmtpException>(() => facade.ValidateCredentials("127.0.0.1", FreePort(), false, null, null, "rdm@mail.example", "admin@mail.example", "482913"));
		}

		[Fact]
		public void DocumentIsDownloadedAndAMissingOneReported()
		{
			int port = FreePort();
			byte[] text = Encoding.UTF8.GetBytes("runbook: restart the gateway");
			using ((IDisposable)ServeFiles(port, new Dictionary<string, byte[]> { { "/docs/runbook.txt", text } }))
			{
				var connection = new Connection { ConnectionType = ConnectionType.Document };
				connection.Document.DocumentDataMode = DocumentDataMode.FileReference;
				connection.Document.Filename = "http://127.0.0.1:" + port + "/docs/runbook.txt";
				Assert.Equal(text, DocumentConnections.GetDocumentData(connection));
				Assert.False(File.Exists(Path.Combine(AppDirectories.CachesDirectory, "runbook.txt")));

				connection.Document.Filename = "http://127.0.0.1:" + port + "/docs/missing.txt";
				TextWriter stderr = Console.Error;
				var errors = new StringWriter();
				Console.SetError(errors);
				try
				{
					Assert.Null(DocumentConnections.GetDocumentData(connection));
				}
				finally
				{
					Console.SetError(stderr);
				}
				Assert.Contains("Unable to retrieve missing.txt.", errors.ToString());
			}
		}

		[Fact]
		public void SiteImageIsDownloadedOrTheMissingImageGiven()
		{
			int port = FreePort(), emptyPort = FreePort();
			byte[] png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 32, 0, 0, 0, 16, 8, 6, 0, 0, 0 };
			var missing = new EncodedImage(new byte[0], 0, 0);
			using ((IDisposable)ServeFiles(port, new Dictionary<string, byte[]> { { "/CustomImage", png } }))
			using ((IDisposable)ServeFiles(emptyPort, new Dictionary<string, byte[]>()))
			{
				var image = (EncodedImage)ConnectionIconCache.DownloadImage("http://127.0.0.1:" + port + "/portal/index.html", missing);
				Assert.Equal(png, image.Data);
				Assert.Equal(32, image.Width);
				Assert.Equal(16, image.Height);

				Assert.Same(missing, ConnectionIconCache.DownloadImage("http://127.0.0.1:" + emptyPort + "/portal", missing));
			}
		}
	}
}
