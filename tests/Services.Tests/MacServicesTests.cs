using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using LocalAuthentication;
using WebKit;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Keychain and Touch ID, clipboard, AppleScript, browser logon and the add-on proxy on the macOS stand-in.
	/// </summary>
	[Collection("Program")]
	public class MacServicesTests
	{
		private readonly ProgramFixture program;

		public MacServicesTests(ProgramFixture program)
		{
			this.program = program;
		}

		private XmlConnectionDataSource UseDataSource(Connection entry)
		{
			program.Run("/bogus");
			string folder = Path.Combine(program.Home, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var dataSource = new XmlConnectionDataSource { Name = "Mac", FileName = Path.Combine(folder, "entries.xml") };
			Assert.NotNull(dataSource.SaveConnection(entry));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			ConnectionService2.CurrentDataSource = dataSource;
			return dataSource;
		}

		private static T WithInput<T>(string input, Func<T> action)
		{
			TextReader stdin = Console.In;
			TextWriter stdout = Console.Out;
			Console.SetIn(new StringReader(input));
			Console.SetOut(new StringWriter());
			try
			{
				return action();
			}
			finally
			{
				Console.SetIn(stdin);
				Console.SetOut(stdout);
			}
		}

		[Fact]
		public void KeychainKeepsUpdatesAndRemovesAnEntrysCredentials()
		{
			program.Run("/bogus");
			ICredentialSource keychain = ConnectionTypeRegistry.Resolve<ICredentialSource>();
			string key = "entry-" + Guid.NewGuid();

			Assert.True(keychain.ValidateCredentials(key, "admin", "first", "corp"));
			Assert.True(keychain.ValidateCredentials(key, "admin", "second", "corp"));
			Assert.True(keychain.TryGetCredentials(key, out string userName, out string password));
			Assert.Equal("admin", userName);
			Assert.Equal("second", password);
			Assert.True(keychain.IsSupported(key));
			Assert.Contains(key, keychain.GetCredentialEntries().Select(entry => entry.Name));

			keychain.Initialize(key);
			Assert.False(keychain.TryGetCredentials(key, out userName, out password));
			Assert.Equal(string.Empty, password);
			Assert.False(keychain.IsSupported(key));
		}

		[Fact]
		public void LockScreenAsksTouchIdFirstAndFallsBackToThePassword()
		{
			program.Run("/bogus");
			var dataSource = new XmlConnectionDataSource();
			OptionManager.CurrentOption.DataSourceList.Insert(0, dataSource);
			try
			{
				LockManager.SetVersionStamp("app-password");
				LockManager.ProtectWithFingerprint = true;

				LAContext.DeviceAnswer = true;
				WithInput(string.Empty, () => { LockManager.LockApplication(true); return 0; });
				Assert.False(LockManager.IsLocked);

				LAContext.DeviceAnswer = null;
				AuthenticationResult availability = BiometricAuthenticator.EvaluateAvailability(true);
				Assert.False(availability.IsSuccess);
				Assert.Equal(-6, availability.ErrorCode);
				WithInput("app-password\n", () => { LockManager.LockApplication(true); return 0; });
				Assert.False(LockManager.IsLocked);
			}
			finally
			{
				LAContext.DeviceAnswer = null;
				LockManager.ProtectWithFingerprint = false;
				LockManager.ClearVersionStamp();
				LockManager.IsLocked = false;
				OptionManager.CurrentOption.DataSourceList.Remove(dataSource);
			}
		}

		[Fact]
		public void CopiedEntriesArePastedAsNewEntries()
		{
			var entry = new Connection { Name = "web01", ConnectionType = ConnectionType.WebBrowser, Url = "http://web01" };
			XmlConnectionDataSource dataSource = UseDataSource(entry);
			NSPasteboard.GeneralPasteboard.ClearContents();
			Assert.Null(ClipboardService.PasteConnections(null));

			ClipboardService.CopyConnections(new[] { entry }, new[] { entry }, new ConnectionMergeOptions { ChangeID = true });
			Connection[] pasted = ClipboardService.PasteConnections(null);
			Diagnostics2.Dialogs.AddConnections(pasted, null);

			Connection[] saved = new XmlConnectionDataSource { FileName = dataSource.FileName }.GetConnections();
			Assert.Equal(2, saved.Length);
			Assert.All(saved, c => Assert.Equal("web01", c.Name));
			Assert.NotEqual(entry.ID, Assert.Single(pasted).ID);
		}

		[Fact]
		public void CopiedPasswordIsClearedAfterTheDelay()
		{
			program.Run("/bogus");
			Option option = OptionManager.CurrentOption;
			option.ClearClipboardDelay = 1;
			option.ClipboardCopy = ClipboardCopyMethod.SingleLineFormat;
			Assert.True(ClipboardService.CopyTextWithMethod("pa55word"));
			Assert.Equal("pa55word", ClipboardService.GetClipboardText());
			Assert.True(SpinWait.SpinUntil(() => string.IsNullOrEmpty(ClipboardService.GetClipboardText()), TimeSpan.FromSeconds(8)));

			option.ClipboardCopy = ClipboardCopyMethod.SecureCopy;
			Assert.True(ClipboardService.CopyTextWithMethod("pa55word"));
			Assert.Equal("pa55word", ClipboardService.GetClipboardText());
			Assert.True(SpinWait.SpinUntil(() => string.IsNullOrEmpty(ClipboardService.GetClipboardText()), TimeSpan.FromSeconds(8)));
		}

		[Fact]
		public void AppleScriptActionRunsItsScriptForTheEntry()
		{
			var entry = new Connection { Name = "shell", ConnectionType = ConnectionType.WebBrowser };
			UseDataSource(entry);
			string bin = Path.Combine(program.Home, "bin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(bin);
			string tool = Path.Combine(bin, "osascript");
			File.WriteAllText(tool, "#!/bin/sh\nhead -n 1\n");
			Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
			var action = BatchActionRegistry.BatchActions.OfType<CustomAppleScriptAction>().Single();
			BatchActionContext context = WithInput("return 1\n", () => action.CreateContext(new[] { entry }));
			string path = Environment.GetEnvironmentVariable("PATH");
			try
			{
				Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
				BatchActionResult result = action.ExecuteAction(entry, context);
				Assert.Equal(BatchActionResultStatus.Ok, result.Status);
				Assert.Contains("set current settings of window id \"" + entry.ID + "\"\"", result.Message);

				Environment.SetEnvironmentVariable("PATH", Path.Combine(bin, "none"));
				result = action.ExecuteAction(entry, context);
				Assert.Equal(BatchActionResultStatus.Failed, result.Status);
				Assert.Contains("Error: AppleScript can not run", result.Message);
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}

		[Fact]
		public void LogonFormOfAPageIsFoundAndFilled()
		{
			program.Run("/bogus");
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add(site);
				listener.Start();
				string submittedQuery = null;
				Task.Run(() =>
				{
					while (listener.IsListening)
					{
						HttpListenerContext context = listener.GetContext();
						if (context.Request.Url.Query.Length > 0)
							submittedQuery = context.Request.Url.Query;
						string page = context.Request.Url.AbsolutePath == "/login"
							? "<html><body><form id=\"logon\" action=\"/login\"><input type=\"text\" id=\"user\" name=\"user\"><input type=\"password\" id=\"pass\" name=\"pass\"><input type=\"submit\" id=\"go\" value=\"Log in\"></form></body></html>"
							: "<html><body><p>Welcome</p></body></html>";
						byte[] body = Encoding.UTF8.GetBytes(page);
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				});
				var entry = new Connection { Name = "site", ConnectionType = ConnectionType.WebBrowser, Url = site + "login" };
				entry.Web = new WebConnection { UserName = "admin", Password = "s3cret", AutoSubmit = true };
				var view = new WebView();
				view.MainFrameUrl = entry.Url;

				var result = new BatchActionResult();
				FormDescriptor form = WebFormLocator.FindLoginForm(view.MainFrame, entry, result);
				Assert.True(form.Discovered);
				Assert.Equal(new[] { "logon", "user", "pass", "go" }, new[] { form.FormId, form.UserNameControlId, form.PasswordControlId, form.SubmitControlId });

				entry.Web.FormId = form.FormId;
				entry.Web.UserNameControlId = form.UserNameControlId;
				entry.Web.PasswordControlId = form.PasswordControlId;
				entry.Web.SubmitControlId = form.SubmitControlId;
				Assert.True(WebFormAutoFill.FillLoginForm(view, entry.Web, false, out bool submitted));
				Assert.True(submitted);
				Assert.Equal("?user=admin&pass=s3cret", submittedQuery);

				view.MainFrameUrl = site + "welcome";
				Assert.False(WebFormLocator.FindLoginForm(view.MainFrame, entry, result).Discovered);
				Assert.Equal(BatchActionResultStatus.Error, result.Status);
				Assert.Equal(Messages.CouldNotFindTheControls, result.Message);
				listener.Stop();
			}
		}

		[Fact]
		public void AddOnsGetTheProgramAndTheirProtectedSettings()
		{
			program.Run("/bogus");
			IProxyProvider provider = ConnectionTypeRegistry.Resolve<IProxyProvider>();
			string addOnId = Guid.NewGuid().ToString();

			Assert.Same(AddOnRegistry2.Proxy, provider.Proxy);
			string protectedValue = provider.Protect("token", addOnId);
			Assert.NotEqual("token", protectedValue);
			Assert.Equal("token", provider.Rewrite(protectedValue, addOnId));
			Assert.True(provider.HasProxy(new Connection { ConnectionType = ConnectionType.SpecialPluginConnection }));
		}
	}
}
