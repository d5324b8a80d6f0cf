/*
 * Defines three adapters: a publisher that passes notifications on to a set of subscribers, and
 * two proxies that forward calls to DropboxHelper and ClipboardService. Only the publisher keeps
 * state, a HashSet of subscribers guarded by locking on the set itself. The proxies hold no fields
 * and return whatever their static helpers return. A subscriber is reached by Publish or
 * ShowNotification only after Subscribe has added it.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public sealed class NotificationPublisher : INotificationPublisher, IConnectionType
    {
        /// <summary>
        /// Because this is a set, subscribing the same instance twice leaves one entry, which is
        /// notified once per publish; calls happen in set order, not in subscription order.
        /// </summary>
        private readonly HashSet<INotificationSubscriber> subscribers = new HashSet<INotificationSubscriber>();

        public string DisplayName { get { return StringTable.DecodeString(950203); } }

        public void Subscribe(INotificationSubscriber subscriber)
        {
            // A HashSet would accept null, so this check keeps Publish from calling Invoke on a
            // null entry.
            if (subscriber == null)
            {
                return;
            }

            lock (subscribers)
            {
                subscribers.Add(subscriber);
            }
        }

        public void Publish(NotificationEventArgs args)
        {
            lock (subscribers)
            {
                // The set is copied to a list first, so a subscriber that calls Subscribe or
                // Unsubscribe from Invoke changes the set rather than the list being walked; the
                // lock is reentrant on that thread, while other threads wait until every
                // subscriber returns. An exception from one subscriber ends the loop and skips the
                // rest.
                new List<INotificationSubscriber>(subscribers).ForEach(subscriber => subscriber.Invoke(args));
            }
        }

        public void Unsubscribe(INotificationSubscriber subscriber)
        {
            if (subscriber == null)
            {
                return;
            }

            lock (subscribers)
            {
                subscribers.Remove(subscriber);
            }
        }

        public void ShowNotification(string title, string message, ImageResource image)
        {
            // Wraps the three values in a NotificationMessage and sends it through Publish, so it
            // reaches the same subscribers under the same lock.
            Publish(new NotificationMessage { Title = title, Message = message, Image = image });
        }
    }

    public sealed class StringResourceProxy : IStringResources, IConnectionType
    {
        public string PrimaryLabel
        {
            // Read from DropboxHelper on every access; nothing is cached here.
            get { return DropboxHelper.AppKeyValue; }
        }

        public string SecondaryLabel
        {
            get { return DropboxHelper.AppSecretValue; }
        }

        public string DisplayName { get { return StringTable.DecodeString(950098); } }

        public string Translate(string value)
        {
            // Returns DropboxHelper.NormalizePath's result unchanged.
            return DropboxHelper.NormalizePath(value);
        }
    }

    public sealed class ConnectionQueryProxy : IConnectionRepository, IConnectionType
    {
        public bool IsEnabled
        {
            // Recomputed from ClipboardService.HasConnectionData on each read, so it can change
            // between calls.
            get { return ClipboardService.HasConnectionData; }
        }

        public string DisplayName { get { return StringTable.DecodeString(950127); } }

        public void MergeConnections(Connection[] connections, Connection[] targets, ConnectionMergeOptions options)
        {
            ClipboardService.CopyConnections(connections, targets, options);
        }

        public bool HasConnection(string value)
        {
            // ClipboardService.CopyText gets the literal false as its second argument, and its
            // bool result is returned as is.
            return ClipboardService.CopyText(value, false);
        }

        public bool IsConnectionNameUsed(string value)
        {
            return ClipboardService.CopyTextWithMethod(value, false);
        }

        public string GetDefaultFolder()
        {
            return ClipboardService.GetClipboardText();
        }

        public Connection[] FindConnections(string dataName)
        {
            return ClipboardService.PasteConnections(dataName);
        }

        public bool ContainsConnection(string text)
        {
            return ClipboardService.SetClipboardText(text);
        }
    }
}
