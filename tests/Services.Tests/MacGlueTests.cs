using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using App;
using Daldevel.RemoteDesktopManager;
using Foundation;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The macOS glue on the macOS stand-in: images, the services registered at the start, browser extensions
	/// and cookies.
	/// </summary>
	[Collection("Program")]
	public class MacGlueTests
	{
		private readonly ProgramFixture program;

		public MacGlueTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void ImageIsLoadedWithItsHighDpiFileAndResized()
		{
			program.Run("/bogus");
			string folder = Path.Combine(program.Home, "images");
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, "server.png");
			SavePng(path, 40, 20, Color.Red);
			SavePng(Path.Combine(folder, "server@2x.png"), 80, 40, Color.Blue);

			IImageFactory factory = Diagnostics2.ImageDecoder;
			var image = (NativeImage)((NativeImageFactory)factory).Create(path);
			Assert.Equal(40, image.Width);
			Assert.Equal(20, image.Height);
			Assert.Equal(2, image.Icon.Representations().Length);

			IImageSource resized = factory.Create(image, 16, 16);
			Assert.Equal(16, resized.Width);
			using (var bitmap = new Bitmap(new MemoryStream(FrameworkExtensions.ToPngBytes(((NativeImage)resized).Icon))))
				Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(8, 8).ToArgb());

			using (var stream = File.OpenRead(path))
				Assert.Equal(20, factory.Create(stream).Height);
		}

		[Fact]
		public void ServicesRegisteredAtTheStartAreTheMacOnes()
		{
			program.Run("/bogus");

			Assert.StartsWith("macOS ", ConnectionTypeRegistry.Resolve<IPlatformInfo>().OperatingSystemDescription);
			Assert.Contains("OS: macOS ", Diagnostics2.DiagnosticReport.Generate());
			Assert.IsType<NamedImage>(ConnectionTypeRegistry.Resolve<IDescribable>().CreateService());
			Assert.Same(ConnectionIconCache.SmallImageList, ConnectionTypeRegistry.Resolve<IConnectionTypeSource>().SmallIcons);
			var dispatcher = ConnectionTypeRegistry.Resolve<Dispatcher.IThreadDispatcher>();
			bool ran = false;
			dispatcher.RunOnMainThread(() => ran = true);
			Assert.True(ran);
			Assert.IsType<MainThreadDispatcher>(dispatcher);
		}

		[Fact]
		public void SystemInfoListsVolumesAndSerialPorts()
		{
			Assert.Contains("/", SystemInfo.GetVolumeNames());
			Assert.Equal(Directory.GetFiles("/dev", "tty*").Length, SystemInfo.GetSerialPorts().Count);
		}

		[Fact]
		public void ExtensionKeyIsDecryptedWithOpenssl()
		{
			string folder = Path.Combine(program.Home, "keys");
			Directory.CreateDirectory(folder);
			string key = Path.Combine(folder, "extension.pem");
			using (var openssl = Process.Start(new ProcessStartInfo("openssl", "genrsa -aes256 -passout pass:s3cret -out \"" + key + "\" 2048") { UseShellExecute = false, RedirectStandardError = true }))
			{
				openssl.StandardError.ReadToEnd();
				openssl.WaitForExit();
			}

			string decrypted = ExternalFileConverter.ConvertFile(key, "s3cret", out string directory);

			string text = File.ReadAllText(decrypted);
			Assert.Contains("PRIVATE KEY-----", text);
			Assert.DoesNotContain("ENCRYPTED", text);
			Assert.Equal(directory, Path.GetDirectoryName(decrypted));
			Assert.Null(ExternalFileConverter.ConvertFile(key, "wrong", out directory));
			Assert.Null(ExternalFileConverter.ConvertFile(Path.Combine(folder, "missing.pem"), "s3cret", out directory));
		}

		[Fact]
		public void ExtensionCheckComparesTheInstalledExtensionWithThePublishedVersion()
		{
			program.Run("/bogus");
			Directory.CreateDirectory(Path.Combine(program.Home, "Library/Application Support/Google/Chrome/NativeMessagingHosts/1.2.3"));
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string request = null;
			Task served = Task.Run(() =>
			{
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					var reader = new StreamReader(stream, Encoding.ASCII);
					request = reader.ReadLine();
					while (!string.IsNullOrEmpty(reader.ReadLine()))
					{
					}
					byte[] body = Encoding.ASCII.GetBytes("daldevel-chrome-version:1.3.0.0|daldevel-edge-version:1.0.0.0");
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
			});
			Option.ProxySettings proxy = OptionManager.CurrentOption.DefaultProxy;
			OptionManager.CurrentOption.DefaultProxy = new Option.ProxySettings { ProxySettingType = ProxySettingType.SpecificProxy, Address = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
			TextWriter stdout = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				ExtensionBootstrapper.RunExtensionCheck();
			}
			finally
			{
				Console.SetOut(stdout);
				OptionManager.CurrentOption.DefaultProxy = proxy;
				listener.Stop();
			}

			Assert.True(served.Wait(TimeSpan.FromSeconds(10)));
			Assert.StartsWith("GET http://download.daldevel.com/", request);
			Assert.Contains("Chrome: OutOfDate", output.ToString());
			Assert.Contains("Edge: NotInstalled", output.ToString());
		}

		[Fact]
		public void CookiesAreSavedAndReadBackOnce()
		{
			program.Run("/bogus");
			FieldInfo os = typeof(Environment).GetField("os", BindingFlags.NonPublic | BindingFlags.Static);
			object system = os.GetValue(null);
			// The cookie store is used from OS X 10.11 (Darwin 15) on.
			os.SetValue(null, new OperatingSystem(PlatformID.Unix, new Version(19, 6, 0)));
			try
			{
				WebCookieHelper.SetCookies(new[] { new NSHttpCookie("session", "abc", "/", "rdm.example") });

				NSHttpCookie[] cookies = WebCookieHelper.GetAndClearCookies();
				Assert.Equal("abc", Assert.Single(cookies).Value);
				Assert.Empty(WebCookieHelper.GetAndClearCookies());
			}
			finally
			{
				os.SetValue(null, system);
			}
		}

		private static void SavePng(string path, int width, int height, Color color)
		{
			using (var bitmap = new Bitmap(width, height))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
					graphics.Clear(color);
				bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
			}
		}
	}
}
