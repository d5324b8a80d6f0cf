// Stand-in for macOS Foundation: the data delegate of an NSUrlConnection, told of the server's response.
namespace Foundation
{
	/// <summary>
	/// Receives the events of a URL connection and its response.
	/// </summary>
	public class NSUrlConnectionDataDelegate : NSUrlConnectionDelegate
	{
		/// <summary>
		/// The server answered the request.
		/// </summary>
		public virtual void ReceivedResponse(NSUrlConnection connection, NSUrlResponse response)
		{
		}
	}
}
