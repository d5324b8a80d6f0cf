using System.Globalization;
using System.Threading;
using App;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Cultures, translated texts and the country list.
	/// </summary>
	[Collection("Program")]
	public class LocalizationTests
	{
		private readonly ProgramFixture program;

		public LocalizationTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void LanguageSwitchChangesTheCulture()
		{
			program.Run("/bogus");
			CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
			string language = Localization.Language;
			try
			{
				Localization.Language = "fr-CA";

				Assert.Equal("fr-CA", CultureInfo.CurrentCulture.Name);
				Assert.Equal("fr-CA", CultureInfo.CurrentUICulture.Name);
				Assert.Equal(new CultureInfo("fr-CA").DateTimeFormat.ShortDatePattern, Localization.ShortDate);
				Assert.Equal("fr-CA", OptionManager.CurrentOption.CurrentLanguage);
				Assert.Equal("ja-JP", new CultureFacade().GetCulture("ja-ja").Name);
			}
			finally
			{
				OptionManager.CurrentOption.CurrentLanguage = language;
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = uiCulture;
			}
		}

		[Fact]
		public void TraditionalChineseIsTheTaiwanCulture()
		{
			Assert.Equal("zh-TW", new CultureFacade().GetCulture("zh-TW").Name);
		}

		[Fact]
		public void EnumTextComesFromTheLabels()
		{
			program.Run("/bogus");

			Assert.Equal(ApplicationLabels.AddOnType_ApplicationTool, new CultureFacade().GetResourceName(AddOnType.ApplicationTool));
		}

		[Fact]
		public void CountryIsFoundByCodeAndByName()
		{
			var countries = new ContextFacade();

			Assert.Equal("Canada", countries.ResolveName("ca"));
			Assert.Equal("DE", countries.ResolveContext("GERMANY"));
			Assert.Equal(string.Empty, countries.ResolveName("XX"));
		}
	}
}
