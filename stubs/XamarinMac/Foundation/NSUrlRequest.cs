// Stand-in for macOS Foundation: a URL request is a plain object holding its URL.
using System;

namespace Foundation
{
	/// <summary>
	/// A request to load a URL.
	/// </summary>
	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest(NSUrl url)
		{
			if (url == null)
				throw new ArgumentNullException("url");
			Url = url;
		}

		/// <summary>
		/// The URL to load.
		/// </summary>
		public NSUrl Url { get; private set; }

		/// <summary>
		/// Seconds before the connection gives up (NSURLRequest's default of 60).
		/// </summary>
		internal double TimeoutInterval
		{
			get { return 60; }
		}
	}
}
