/*
 * Puts a sequence of secret strings on the general pasteboard one at a time, so each paste yields
 * the next value. PublishSecureStrings stacks the values and registers this object as a lazy data
 * provider. Each ProvideDataForType request pops one value, and after the delay RepublishRemaining
 * clears the pasteboard and registers again while values remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Common;
using Daldevel.Utils;
namespace App
{
    public sealed class SecureClipboardProvider : NSPasteboardItemDataProvider
    {
        /// <summary>
        /// Pending values are held as SecureStrings with the first value on top. Publishing fills
        /// this stack and providing empties it.
        /// </summary>
        readonly Stack<System.Security.SecureString> secureValues = new Stack<System.Security.SecureString>();
        /// <summary>
        /// The delay passed to Dispatcher.InvokeAfterDelay after each paste. Every
        /// PublishSecureStrings call replaces it.
        /// </summary>
        int clearDelay = 10;

        public SecureClipboardProvider() : base()
        {
        }

        public override void FinishedWithDataProvider(NSPasteboard pasteboard)
        {
        }

        public override void ProvideDataForType(NSPasteboard pasteboard, NSPasteboardItem item, string type)
        {
            // Once the stack is empty, a late request writes nothing to the item.
            if(secureValues.Count < 1)
                return; //No more data

            string data = StringUtils.FromSecureString(secureValues.Pop());
            bool success = item.SetStringForType(data, NSPasteboard.NSPasteboardTypeString);

            // Schedules the clear-and-republish, so the popped value leaves the pasteboard after
            // the delay.
            Dispatcher.InvokeAfterDelay(new Action(RepublishRemaining), clearDelay);
        }

        public void PublishSecureStrings(string[] values, int delay = 10)
        {
            if (ArrayUtils.IsNullOrEmpty(values))
                return;

            clearDelay = delay;

            // A null or empty array has already returned above, leaving earlier pending values in
            // place. Otherwise those values are dropped here.
            secureValues.Clear();
            // Pushing in reverse leaves values[0] on top: for {a, b, c}, successive pastes yield
            // a, then b, then c.
            for (int i = values.Length - 1; i >= 0; --i)
                secureValues.Push(StringUtils.ToSecureString(values[i]));

            IntPtr changeCount = NSPasteboard.GeneralPasteboard.ClearContents();
            NSPasteboardItem pbItem = new NSPasteboardItem();
            bool declareSuccess = pbItem.SetDataProviderForTypes(this, new string[]{NSPasteboard.NSPasteboardTypeString});
            bool writeSuccess = NSPasteboard.GeneralPasteboard.WriteObjects(new NSPasteboardItem[] { pbItem });
        }

        void RepublishRemaining()
        {
            IntPtr changeCount = NSPasteboard.GeneralPasteboard.ClearContents();
            // With nothing left, the pasteboard stays cleared and the sequence ends.
            if (secureValues.Count > 0)
            {
                NSPasteboardItem pbItem = new NSPasteboardItem();
                bool declareSuccess = pbItem.SetDataProviderForTypes(this, new string[] { NSPasteboard.NSPasteboardTypeString });
                bool writeSuccess = NSPasteboard.GeneralPasteboard.WriteObjects(new NSPasteboardItem[] { pbItem });
            }
        }
    }
}
