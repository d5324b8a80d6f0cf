/*
 * Implements the dispatcher interface for macOS by checking NSThread.IsMain and forwarding actions
 * through a private NSObject's InvokeOnMainThread.
 */
using System;
using Foundation;

namespace App
{
    public sealed class MainThreadDispatcher : Dispatcher.IThreadDispatcher
    {
        readonly NSObject invoker = new NSObject();
	    
		
        public MainThreadDispatcher()
	    {
	    }
		
		public bool IsMainThread => NSThread.IsMain;

		public void RunOnMainThread(Action action)
        {
            invoker.InvokeOnMainThread(action);
        }
    }
}
