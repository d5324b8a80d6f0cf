// Stand-in for macOS Foundation: a URL response is a plain object holding the URL it answers.
namespace Foundation
{
	/// <summary>
	/// The response of a server to a URL request.
	/// </summary>
	public class NSUrlResponse : NSObject
	{
		public NSUrlResponse(NSUrl url)
		{
			Url = url;
		}

		/// <summary>
		/// The URL of the response.
		/// </summary>
		public NSUrl Url { get; private set; }
	}
}
