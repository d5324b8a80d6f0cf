/*
 * Wires up application services at startup and exposes static notifications about connection
 * types. Initialize first attaches a handler to the auto-updater's state changes, then fills
 * ConnectionTypeRegistry with one new instance per type key, including the ConnectionTypeGateway
 * below under IConnectionTypeSource. RaiseEvents notifies Refreshed listeners and then Loaded
 * listeners. All state lives in static events, so subscribers are shared process-wide and the
 * sender passed is always null.
 */
using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Registers the connection types and raises the related notifications.
	/// </summary>
	public sealed class ConnectionTypeBootstrap
	{
		/// <summary>
		/// Raised when a connection type is modified.
		/// </summary>
		public static event ResultCallback ConnectionTypeChanged;

		/// <summary>
		/// Raised when the connection types are loaded.
		/// </summary>
		public static event EventHandler Loaded;

		/// <summary>
		/// Raised when the connection types are refreshed.
		/// </summary>
		public static event EventHandler Refreshed;

		/// <summary>
		/// Subscription happens before registration, so the updater handler is already attached if
		/// a registration throws part way. Because += adds a handler each time, calling this twice
		/// makes AutoUpdater_StateChanged run twice per updater state change.
		/// </summary>
		public static void Initialize()
		{
			SubscribeToUpdater();
			RegisterTypes();
		}

		/// <summary>
		/// Refreshed subscribers run before Loaded subscribers; an event with no subscribers is
		/// skipped rather than invoked.
		/// </summary>
		public static void RaiseEvents()
		{
			OnRefreshed();
			OnLoaded();
		}

		public static void Reset()
		{
		}

		private static void OnUpdated()
		{
		}

		private static void SubscribeToUpdater()
		{
			AutoUpdater.StateChanged += new Action<ObservableBase>(AutoUpdater_StateChanged);
		}

		/// <summary>
		/// The sender is ignored; any updater state change is routed to OnUpdated.
		/// </summary>
		private static void AutoUpdater_StateChanged(ObservableBase sender)
		{
			OnUpdated();
		}

		private static void OnConnectionTypeChanged(IConnectionType connectionType)
		{
			// The null check avoids a NullReferenceException when nobody has subscribed;
			// subscribers get only the wrapped connection type, with no sender argument.
			if (ConnectionTypeChanged != null)
			{
				ConnectionTypeChanged(new ConnectionTypeEventArgs(connectionType));
			}
		}

		private static void OnLoaded()
		{
			if (Loaded != null)
			{
				// Static events have no owning instance, so null is passed as the sender along
				// with EventArgs.Empty.
				Loaded(null, EventArgs.Empty);
			}
		}

		private static void OnRefreshed()
		{
			if (Refreshed != null)
			{
				Refreshed(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Each key is an interface or a closed generic factory type, so every
		/// ConnectionTypeFactory instantiation below is a distinct key paired with its own freshly
		/// created provider.
		/// </summary>
		private static void RegisterTypes()
		{
			ConnectionTypeRegistry.Register(typeof(IImageFactory), new NativeImageFactory());
			ConnectionTypeRegistry.Register(typeof(IPlatformInfo), new MacPlatformInfo());
			ConnectionTypeRegistry.Register(typeof(IConnectionTypeSource), new ConnectionTypeGateway());
			ConnectionTypeRegistry.Register(typeof(IDescribable), new ServiceProvider());
			ConnectionTypeRegistry.Register(typeof(Dispatcher.IThreadDispatcher), new MainThreadDispatcher());
			ConnectionTypeRegistry.Register(typeof(ICredentialSource), new CredentialProvider());
			ConnectionTypeRegistry.Register(typeof(IProxyProvider), new ProxyAdapter());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<ConnectionType, ConnectionHandler>), new GenericConnectionTypeAdapter());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<DocumentConnectionType, DocumentConnectionTypeDescriptor>), new DocumentConnectionTypeAdapter());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<DataEntryConnectionType, Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor>), new DataEntryConnectionTypeProvider());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<GroupConnectionType, GroupConnectionTypeDescriptor>), new GroupConnectionTypeProvider());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<CredentialResolverConnectionType, CredentialItem>), new CredentialResolverProxy());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<ContactConnectionType, ContactConnectionTypeDescriptor>), new ContactConnectionProvider());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<SessionToolConnectionType, SessionToolConnectionTypeDescriptor>), new SessionToolProvider());
			ConnectionTypeRegistry.Register(typeof(ConnectionTypeFactory<VPNApplication, VpnApplicationDescriptor>), new VpnApplicationProvider());
			ConnectionTypeRegistry.Register(typeof(IProfilerService), new ProfilerService());
			ConnectionTypeRegistry.Register(typeof(IUserSession), new CurrentUserProxy());
			ConnectionTypeRegistry.Register(typeof(IConnectionAction), new ConnectionActionProxy());
			ConnectionTypeRegistry.Register(typeof(ILastPassProvider), new LastPassAccountProvider());
			ConnectionTypeRegistry.Register(typeof(ICredentialProvider2), new CredentialProvider2());
			ConnectionTypeRegistry.Register(typeof(IConnectionValidator), new ConnectionValidator());
		}
	}
}
