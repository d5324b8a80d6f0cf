// Stand-in for macOS Foundation: an operation queue runs its operations on thread pool threads.
using System;
using System.Threading;

namespace Foundation
{
	/// <summary>
	/// A queue that runs operations concurrently.
	/// </summary>
	public class NSOperationQueue : NSObject
	{
		public NSOperationQueue()
		{
		}

		/// <summary>
		/// Queues an operation.
		/// </summary>
		internal void AddOperation(Action operation)
		{
			ThreadPool.QueueUserWorkItem(_ => operation());
		}
	}
}
