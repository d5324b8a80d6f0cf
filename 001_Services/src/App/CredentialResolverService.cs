using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Names the kind of entry a kind value and sub type stand for, through the handlers of its family as the
	/// entry-type registry hands them out.
	/// </summary>
	public static class CredentialResolverService
	{
		/// <summary>Gets the name of a kind of credential; null when no descriptor serves it.</summary>
		public static string ResolveCredential(CredentialResolverConnectionType connectionType, string value)
		{
			return ResolveName(typeof(CredentialItem), connectionType, value);
		}

		/// <summary>Gets the name of a kind of document; null when no descriptor serves it.</summary>
		public static string ResolveCredential(DocumentConnectionType connectionType, string value)
		{
			return ResolveName(typeof(DocumentConnectionTypeDescriptor), connectionType, value);
		}

		/// <summary>Gets the name of a kind of folder; null when no descriptor serves it.</summary>
		public static string ResolveCredential(GroupConnectionType connectionType, string value)
		{
			return ResolveName(typeof(GroupConnectionTypeDescriptor), connectionType, value);
		}

		/// <summary>Gets the name of a kind of information entry; null when no descriptor serves it.</summary>
		public static string ResolveCredential(DataEntryConnectionType connectionType, string value)
		{
			return ResolveName(typeof(DataEntryConnectionTypeDescriptor), connectionType, value);
		}

		/// <summary>Gets the name of a kind of session; null when no handler serves it.</summary>
		public static string ResolveCredential(ConnectionType connectionType, string value)
		{
			return ResolveName(typeof(ConnectionHandler), connectionType, value);
		}

		/// <summary>Gets the name of a kind of synchronizer; null when no synchronizer serves it.</summary>
		public static string ResolveCredential(SyncConnectionType connectionType, string value)
		{
			return ResolveName(typeof(Synchronizer), connectionType, value);
		}

		private static string ResolveName(Type handlerType, object kind, string subType)
		{
			Type family = typeof(ConnectionTypeFactory<,>).MakeGenericType(kind.GetType(), handlerType);
			IConnectionTypeSync handlers = ConnectionTypeRegistry.GetInstance(family) as IConnectionTypeSync;
			if (handlers == null || handlers.ToolConnections == null)
			{
				return null;
			}
			ApplicationGroup handler = handlers.ToolConnections.FirstOrDefault(h => h != null && h.Serves(kind, subType));
			return handler == null ? null : handler.Name;
		}
	}
}
