using System;
using System.Net;
using System.Reflection;
using App;
using Daldevel.RegistrationServer;
using Daldevel.RemoteDesktopManager;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The licence checks: serials, trial period and the registration server (a stand-in that refuses every serial).
	/// </summary>
	[Collection("Program")]
	public class LicensingTests
	{
		private const string MalformedSerial = "HELLO-WORLD-0000";
		private const string UnknownSerial = "RDM7K-2QWXE-PLM4N-8ZTYH-J3VBC";

		private readonly ProgramFixture program;

		public LicensingTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void RegistrationFromTheCommandLineRefusesAMadeUpSerial()
		{
			try
			{
				var (exitCode, output) = program.Run("/registrationName:Bob", "/registrationSerial:" + UnknownSerial);

				Assert.Contains(Messages.ConsoleManagerInvalidSerialNumberSpecified, output);
				Assert.Contains("The registration failed: ", output);
				Assert.Equal(-1, exitCode);
				Assert.False(LicenseManager.IsPaidEdition);
				Assert.False(LicenseManager.HasValidSerial);
			}
			finally
			{
				OptionManager.CurrentOption.RegistrationName = string.Empty;
				OptionManager.CurrentOption.RegistrationSerial = string.Empty;
			}
		}

		[Fact]
		public void MalformedSerialIsRefusedOffline()
		{
			program.Run("/bogus");
			OptionManager.CurrentOption.RegistrationSerial = MalformedSerial;
			try
			{
				Assert.Null(LicenseKey.LoadFromSerial(MalformedSerial));
				Assert.False(LicenseManager.IsSerialValid(MalformedSerial));
				Assert.Null(LicenseManager.GetSerialExpiration(MalformedSerial));
				Assert.Equal(RegistrationError.OfflineSerialMissing, Call("ValidateLicenseKey", true));
				Assert.False(LicenseManager.IsTrial);
			}
			finally
			{
				OptionManager.CurrentOption.RegistrationSerial = string.Empty;
			}
		}

		[Fact]
		public void UnknownSerialIsRefusedByTheRegistrationServer()
		{
			program.Run("/bogus");
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			using (var server = new RegistrationServer())
			{
				var settings = OptionManager.CurrentOption.DefaultProxy;
				settings.ProxySettingType = ProxySettingType.Custom;
				settings.Address = "127.0.0.1";
				settings.Port = server.Port;
				OptionManager.SaveOptions(false);
				try
				{
					OptionManager.ApplyRuntimeSettings();

					Assert.False(LicenseManager.IsSerialValid(UnknownSerial));
					Assert.Equal(RegistrationError.SerialInvalid, Call("CheckRegistration", UnknownSerial));
					Assert.Contains("POST http://rdm.daldevel.invalid/api/license/check HTTP/1.1", server.Requests);
				}
				finally
				{
					OptionManager.CurrentOption.DefaultProxy.ProxySettingType = ProxySettingType.NoProxy;
					OptionManager.SaveOptions(false);
					WebRequest.DefaultWebProxy = proxy;
				}
			}
		}

		[Fact]
		public void EvaluationPeriodCountsFromTheCreationOfTheOptions()
		{
			program.Run("/bogus");
			DateTime created = OptionManager.CurrentOption.CreationDate;
			try
			{
				OptionManager.CurrentOption.CreationDate = DateTime.Today.AddDays(-10);
				Assert.Equal(20, LicenseManager.RemainingEvaluationDays);

				OptionManager.CurrentOption.CreationDate = DateTime.Today.AddDays(-31);
				Assert.Equal(0, LicenseManager.RemainingEvaluationDays);

				Assert.False(LicenseManager.IsTrialExpired);
				Assert.Equal(0, LicenseManager.TrialDaysRemaining);
				Assert.Equal(string.Empty, LicenseManager.GetTrialMessage());
			}
			finally
			{
				OptionManager.CurrentOption.CreationDate = created;
			}
		}

		private static RegistrationError Call(string method, params object[] args)
		{
			MethodInfo info = typeof(LicenseManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static);
			return (RegistrationError)info.Invoke(null, args);
		}
	}
}
