/*
 * Gathers connection notification items from a fixed list of six descriptors and caches them in a
 * static list that callers read through ItemCount and ConnectionItems. RefreshConnectionItems
 * rebuilds that cache, drops items whose descriptor ID is on the user's ignored list, and raises
 * ConnectionsChanged. IgnoreNotification adds to that list and then refreshes. Each item is linked
 * to its descriptor by a case-insensitive ID match, and to its connection by ConnectionID through
 * the connection service.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public static class ConnectionNotifications
    {
        /// <summary>
        /// Descriptor order sets the order of items after a refresh. When IDs match, the first
        /// descriptor wins in GetDescriptor.
        /// </summary>
        private static readonly List<ConnectionDescriptor> handlers;
        private static readonly List<ConnectionItem> connectionItems;

        static ConnectionNotifications()
        {
            handlers = new List<ConnectionDescriptor>();
            connectionItems = new List<ConnectionItem>();
            handlers.Add(new FirstConnectionDescriptor());
            handlers.Add(new SecondConnectionDescriptor());
            handlers.Add(new ThirdConnectionDescriptor());
            handlers.Add(new FourthConnectionDescriptor());
            handlers.Add(new FifthConnectionDescriptor());
            handlers.Add(new SixthConnectionDescriptor());
        }

        public static event EventHandler ConnectionsChanged;

        public static int ItemCount
        {
            get
            {
                return connectionItems.Count;
            }
        }

        public static ConnectionItem[] ConnectionItems
        {
            get
            {
                // Returns a copy, so callers cannot change the cached list.
                return connectionItems.ToArray();
            }
        }

        public static bool IsConnectionAvailable(ConnectionItem item)
        {
            if (item == null)
            {
                return false;
            }

            Connection connection = ConnectionService2.FindConnection(item.ConnectionID);
            return Diagnostics2.SessionRecorder.IsConnectionAvailable(connection);
        }

        public static bool TryExecuteConnection(ConnectionItem item)
        {
            if (!IsConnectionAvailable(item))
            {
                return false;
            }

            Connection connection = ConnectionService2.FindConnection(item.ConnectionID);
            // The edited connection is saved only when the dialog returns OK. It goes to the
            // current data source, using the item's SourceDestination. Any other result returns
            // false without saving.
            if (Diagnostics2.SessionRecorder.ShowEditDialog(connection, false, true, ConnectionEditMode.Edit) != DialogResult.OK)
            {
                return false;
            }

            ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null, item.SourceDestination, true);
            return true;
        }

        public static ConnectionDescriptor GetDescriptor(ConnectionItem item)
        {
            if (item == null)
            {
                return null;
            }

            return GetDescriptor(item.DescriptorID);
        }

        public static ConnectionDescriptor GetDescriptor(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            foreach (ConnectionDescriptor descriptor in handlers)
            {
                // Both IDs are lowered with the current culture, so "abc" and "ABC" match.
                if (descriptor.ID.ToLower() == id.ToLower())
                {
                    return descriptor;
                }
            }

            return null;
        }

        public static void IgnoreNotification(ConnectionItem item)
        {
            if (item == null)
            {
                return;
            }

            ConnectionDescriptor descriptor = GetDescriptor(item.DescriptorID);
            // Descriptors that do not allow ignoring are left alone, so their items keep showing.
            if (descriptor == null || !descriptor.CanIgnore)
            {
                return;
            }

            // The descriptor ID is stored rather than the item, so every item from that descriptor
            // is hidden from the next refresh onward. The list is appended to without a duplicate
            // check.
            OptionManager.CurrentOptionExtension.IgnoredNotificationList.Add(item.DescriptorID);
            RefreshConnectionItems();
        }

        public static bool IsNotificationIgnored(ConnectionItem item)
        {
            if (item == null)
            {
                return false;
            }

            foreach (string ignoredId in OptionManager.CurrentOptionExtension.IgnoredNotificationList)
            {
                if (StringUtils.AreCaseInsensitiveEquals(ignoredId, item.DescriptorID))
                {
                    return true;
                }
            }

            return false;
        }

        public static void RefreshConnectionItems()
        {
            // The cache is cleared before the availability check. When the service is unavailable,
            // the list ends up empty and ConnectionsChanged is not raised.
            connectionItems.Clear();
            if (!ConnectionService2.IsAvailable)
            {
                return;
            }

            foreach (ConnectionDescriptor descriptor in handlers)
            {
                ConnectionItem[] items = descriptor.GetConnectionItems();
                if (!ArrayUtils.IsNullOrEmpty(items))
                {
                    foreach (ConnectionItem item in items)
                    {
                        if (!IsNotificationIgnored(item))
                        {
                            connectionItems.Add(item);
                        }
                    }
                }
            }

            OnConnectionsChanged(EventArgs.Empty);
        }

        public static bool IsHandledBy(ConnectionItem item)
        {
            // Unlike the other lookups, this one has no null guard, so item must not be null.
            ConnectionDescriptor descriptor = GetDescriptor(item.DescriptorID);
            if (descriptor != null)
            {
                return descriptor.IsHandledBy(item);
            }

            return false;
        }

        private static void OnConnectionsChanged(EventArgs e)
        {
            EventHandler handler = ConnectionsChanged;
            if (handler != null)
            {
                // The event is static, so the sender passed is null.
                handler(null, e);
            }
        }
    }
}
