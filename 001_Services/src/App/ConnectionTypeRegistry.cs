using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Hands out the shared services of the entry types (factories of handlers, the keyboard sender ...):
	/// one instance per type, created on first use.
	/// </summary>
	public static class ConnectionTypeRegistry
	{
		private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
		private static readonly object sync = new object();

		/// <summary>
		/// Gets the shared instance of a service type.
		/// </summary>
		public static T Resolve<T>() where T : class
		{
			lock (sync)
			{
				object instance;
				if (!instances.TryGetValue(typeof(T), out instance))
				{
					instance = Activator.CreateInstance(ImplementationOf(typeof(T)), true);
					instances[typeof(T)] = instance;
				}
				return (T)instance;
			}
		}

		/// <summary>
		/// Gets the shared instance of a service type given at run time.
		/// </summary>
		public static object GetInstance(Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			lock (sync)
			{
				object instance;
				if (!instances.TryGetValue(type, out instance))
				{
					instance = Activator.CreateInstance(ImplementationOf(type), true);
					instances[type] = instance;
				}
				return instance;
			}
		}

		/// <summary>
		/// Registers the shared instance of a service type (a family's <see cref="ConnectionTypeFactory{TKey, THandler}"/>).
		/// </summary>
		public static void Register(Type type, object instance)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			lock (sync)
			{
				instances[type] = instance;
			}
		}

		/// <summary>
		/// Gets the type created for a service type: for a family's <see cref="ConnectionTypeFactory{TKey, THandler}"/>
		/// not registered at the start, one reading the family's registry; else the type itself.
		/// </summary>
		private static Type ImplementationOf(Type type)
		{
			if (!type.IsInterface || !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(ConnectionTypeFactory<,>))
			{
				return type;
			}
			return typeof(RegistryConnectionTypeFactory<,>).MakeGenericType(type.GetGenericArguments());
		}

		/// <summary>
		/// Gets the registered handlers of a family of entry types.
		/// </summary>
		internal static IEnumerable<THandler> GetHandlers<THandler>() where THandler : ApplicationGroup
		{
			IEnumerable<ApplicationGroup> all;
			Type type = typeof(THandler);
			if (typeof(ConnectionHandler).IsAssignableFrom(type))
			{
				all = ConnectionHandlerRegistry.Handlers;
			}
			else if (typeof(DataEntryConnectionTypeDescriptor).IsAssignableFrom(type))
			{
				all = DataEntryRegistry.Descriptors;
			}
			else if (typeof(GroupConnectionTypeDescriptor).IsAssignableFrom(type))
			{
				all = ConnectionTracker.Descriptors;
			}
			else if (typeof(SessionToolConnectionTypeDescriptor).IsAssignableFrom(type))
			{
				all = ToolRegistry.AllTools;
			}
			else if (typeof(ContactConnectionTypeDescriptor).IsAssignableFrom(type))
			{
				all = ContactHandlerRegistry.Handlers;
			}
			else if (typeof(DocumentConnectionTypeDescriptor).IsAssignableFrom(type))
			{
				all = DocumentConnections.Handlers;
			}
			else if (typeof(VpnApplicationDescriptor).IsAssignableFrom(type))
			{
				all = VpnManager.Handlers;
			}
			else if (typeof(CredentialItem).IsAssignableFrom(type))
			{
				all = CredentialHelper.Handlers;
			}
			else
			{
				all = Enumerable.Empty<ApplicationGroup>();
			}
			return all.OfType<THandler>();
		}
	}
}
