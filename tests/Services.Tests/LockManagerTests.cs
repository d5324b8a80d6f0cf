using System;
using System.IO;
using App;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// G3: the application lock and its version stamp.
	/// </summary>
	[Collection("Program")]
	public class LockManagerTests
	{
		private static void WithDataSource(Action action)
		{
			var dataSource = new XmlConnectionDataSource();
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			try
			{
				action();
			}
			finally
			{
				LockManager.ClearVersionStamp();
				LockManager.IsLocked = false;
				OptionManager.CurrentOption.DataSourceList.Remove(dataSource);
			}
		}

		private static void WithInput(string input, Action action)
		{
			TextReader stdin = Console.In;
			TextWriter stdout = Console.Out, stderr = Console.Error;
			Console.SetIn(new StringReader(input));
			Console.SetOut(new StringWriter());
			Console.SetError(new StringWriter());
			try
			{
				action();
			}
			finally
			{
				Console.SetIn(stdin);
				Console.SetOut(stdout);
				Console.SetError(stderr);
			}
		}

		[Fact]
		public void VersionStampIsRecordedAndChecked()
		{
			WithDataSource(() =>
			{
				LockManager.SetVersionStamp("app-password");

				Assert.True(LockManager.HasVersionStamp);
				Assert.True(LockManager.IsVersionStampEqual("app-password"));
				Assert.False(LockManager.IsVersionStampEqual("wrong"));
			});
		}

		[Fact]
		public void RegistryLockRecordsTheExpectedStamp()
		{
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(AppEnvironment.AppInfo.RegistryKeyPath))
				key.SetValue("RegistryLock", 1);
			WithDataSource(() =>
			{
				LockManager.Initialize();

				Assert.True(LockManager.IsVersionStampValid);
			});
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(AppEnvironment.AppInfo.RegistryKeyPath))
				key.DeleteValue("RegistryLock");
		}

		[Fact]
		public void LockedApplicationUnlocksOnlyWithItsPassword()
		{
			WithDataSource(() =>
			{
				LockManager.SetVersionStamp("app-password");

				WithInput("wrong\n", () => LockManager.LockApplication(true));
				Assert.True(LockManager.IsLocked);

				LockManager.IsLocked = false;
				WithInput("wrong\napp-password\n", () => LockManager.LockApplication(true));
				Assert.False(LockManager.IsLocked);
			});
		}
	}
}
