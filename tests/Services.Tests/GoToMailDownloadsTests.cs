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
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Services.Tests
{
	/// <summary>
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
			var missing = new IImageSource(new byte[0], 0, 0);
			using ((IDisposable)ServeFiles(port, new Dictionary<string, byte[]> { { "/CustomImage", png } }))
			using ((IDisposable)ServeFiles(emptyPort, new Dictionary<string, byte[]>()))
			{
				var image = (IImageSource)ConnectionIconCache.DownloadImage("http://127.0.0.1:" + port + "/portal/index.html", missing);
				Assert.Equal(png, image.Data);
				Assert.Equal(32, image.Width);
				Assert.Equal(16, image.Height);

				Assert.Same(missing, ConnectionIconCache.DownloadImage("http://127.0.0.1:" + emptyPort + "/portal", missing));
			}
		}
	}
}
