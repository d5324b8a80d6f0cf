// Stand-in for macOS Foundation: a pipe; given to an NSTask as its standard input, it becomes the
// process's standard input stream.
using System.IO;

namespace Foundation
{
	/// <summary>
	/// A one-way channel between processes.
	/// </summary>
	public class NSPipe : NSObject
	{
		NSPipe()
		{
		}

		/// <summary>
		/// A new pipe.
		/// </summary>
		public static NSPipe Create()
		{
			return new NSPipe();
		}

		/// <summary>
		/// The writing end, once a launched task reads the pipe.
		/// </summary>
		internal Stream WritingStream { get; set; }
	}
}
