using System;

namespace App
{
	public static partial class AppEnvironment
	{
		/// <summary>
		/// The appcasts (Sparkle feeds) that announce the versions of the application. The environment
		/// variables <c>RDM_UPDATE_FEED_URL</c> and <c>RDM_UPDATE_BETA_FEED_URL</c> point them at another server.
		/// </summary>
		public static class FeedUrls
		{
			/// <summary>
			/// Gets the address of the appcast of the released versions.
			/// </summary>
			public static string ReleaseFeedUrl
			{
				get { return Read("RDM_UPDATE_FEED_URL", "https://rdm.daldevel.invalid/mac/appcast.xml"); }
			}

			/// <summary>
			/// Gets the address of the appcast of the beta versions.
			/// </summary>
			public static string BetaFeedUrl
			{
				get { return Read("RDM_UPDATE_BETA_FEED_URL", "https://rdm.daldevel.invalid/mac/appcast-beta.xml"); }
			}

			private static string Read(string variable, string defaultUrl)
			{
				string value = Environment.GetEnvironmentVariable(variable);
				return string.IsNullOrEmpty(value) ? defaultUrl : value;
			}
		}
	}
}
