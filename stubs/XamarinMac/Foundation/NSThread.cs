// Stand-in for macOS Foundation: threads. The main thread is the one that first used the stand-in.
using System.Threading;

namespace Foundation
{
	/// <summary>
	/// A thread.
	/// </summary>
	public class NSThread : NSObject
	{
		static readonly Thread mainThread = Thread.CurrentThread;

		/// <summary>
		/// Whether the calling thread is the main thread.
		/// </summary>
		public static bool IsMain
		{
			get { return Thread.CurrentThread == mainThread; }
		}
	}
}
