using App;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The options facade: settings written through it are saved to the options file and read back.
	/// </summary>
	[Collection("Program")]
	public class OptionsFacadeTests
	{
		public OptionsFacadeTests(ProgramFixture program)
		{
			program.Run("/bogus");
		}

		[Fact]
		public void SettingsSavedThroughTheFacadeAreReadBackFromTheOptionsFile()
		{
			var options = new OptionsFacade();
			Option before = options.Store;
			options.PingTimeout = 2500;
			options.NotificationExpiringPassportDays = 60;
			options.ConnectionStatusReportSelectedStatusIDs = new[] { ConnectionRestrictions.Locked };

			options.Save();
			options.Flush();

			Assert.NotSame(before, options.Store);
			Assert.Equal(2500, options.PingTimeout);
			Assert.Equal(60, options.NotificationExpiringPassportDays);
			Assert.Equal(new[] { ConnectionRestrictions.Locked }, options.ConnectionStatusReportSelectedStatusIDs);
		}
	}
}
