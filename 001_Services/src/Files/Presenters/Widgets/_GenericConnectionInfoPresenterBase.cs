/*
 * Resolves connections to descriptor items by connection kind. Matches builds a BindingSelector,
 * either from an explicit ConnectionType or from the connection's own one. The selector picks one
 * binding class per kind; the binding reads a kind value and sub-type from that kind's section of
 * the Connection and hands them to ApplicationGroup.IsOfType. GetItemsForType uses the selector's
 * EnumType and KindType to close the generic ConnectionTypeFactory<,> and get the matching
 * instance from ConnectionTypeRegistry. Derived classes must supply the five abstract getters;
 * every other accessor has a neutral default. A binding's Connection must be attached before its
 * SubType, KindValue or Matches is read.
 */
#pragma warning disable 168

using System;
using System.Linq;
using System.Security;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;


namespace App
{
    /// <summary>
    /// Generic base class for connection resolvers.
    /// </summary>
    /// <typeparam name="ConfigValue">The type of the items looked up by this resolver.</typeparam>
    /// <typeparam name="TConnectionTypeDescriptor">The type of connection descriptors for this resolver.</typeparam>
    public abstract class ConnectionResolver<ConfigValue, TConnectionTypeDescriptor>
        : ConnectionTypeFactory<ConfigValue, TConnectionTypeDescriptor>, IConnectionTypeSync, IConnectionType
        where TConnectionTypeDescriptor : ApplicationGroup
    {
        public abstract string GetAddress(Connection connection);

        /// <summary>
        /// The base class gives no meaning to the resolve flag; each override decides what it does,
        /// here and in GetPassword and GetDomainName.
        /// </summary>
        public abstract string GetUserName(Connection connection, bool resolve = true);

        public abstract string GetPassword(Connection connection, bool resolve = true);

        public abstract string GetDomainName(Connection connection, bool resolve = true);

        public abstract string GetPath(Connection connection);

        protected ConnectionResolver()
        {
        }

        /// <summary>
        /// The connection items.
        /// </summary>
        public virtual ApplicationGroup[] ToolConnections
        {
            // Returns a new empty array on each call, never null, so Handlers and GetItemsForType
            // give empty results unless a derived class overrides this.
            get { return new ApplicationGroup[0]; }
        }

        /// <summary>
        /// The display name.
        /// </summary>
        public virtual string DisplayName
        {
            // The default name is looked up in StringTable by a fixed key rather than written as a
            // literal; overrides replace it.
            get { return StringTable.DecodeString(949899); }
        }

        /// <summary>
        /// Explicit interface implementation, so Handlers can only be reached through a
        /// ConnectionTypeFactory-typed reference.
        /// </summary>
        TConnectionTypeDescriptor[] ConnectionTypeFactory<ConfigValue, TConnectionTypeDescriptor>.Handlers
        {
            // Cast throws InvalidCastException if any element of ToolConnections is an
            // ApplicationGroup but not a TConnectionTypeDescriptor. The constraint only guarantees
            // the opposite direction, that every descriptor is an ApplicationGroup.
            get { return ToolConnections.Cast<TConnectionTypeDescriptor>().ToArray(); }
        }

        public virtual TConnectionTypeDescriptor FindItem(ConfigValue item, string name)
        {
            // TConnectionTypeDescriptor is constrained to ApplicationGroup, a class, so this
            // default is null: the base finds nothing for any item or name.
            return default(TConnectionTypeDescriptor);
        }

        /// <summary>
        /// Returns the items registered for the specified connection type.
        /// </summary>
        public ApplicationGroup[] GetItemsForType(ConnectionType connectionType)
        {
            // Does not read this instance's ToolConnections; it returns the items of whatever
            // resolver is registered for the kind's enum and descriptor types.
            return GetSource(connectionType).ToolConnections;
        }

        public virtual string GetHost(Connection connection)
        {
            // Neutral defaults follow: null host and notes, no prompt, a timeout of 0 and an empty
            // (not null) category.
            return null;
        }

        public virtual string GetNotes(Connection connection)
        {
            return null;
        }

        public virtual bool RequiresPrompt(Connection connection)
        {
            return false;
        }

        public virtual int GetTimeout(Connection connection)
        {
            return 0;
        }

        public virtual string GetCategory(Connection connection)
        {
            return string.Empty;
        }

        /// <summary>
        /// Checks if the connection type is supported for the specified sub-type.
        /// </summary>
        /// <param name="connectionType">The connection type.</param>
        /// <param name="connectionInfo">The connection.</param>
        /// <param name="subType">The sub-type of the connection information.</param>
        /// <returns>true if this connection type is supported; otherwise false.</returns>
        public bool Matches(ConnectionType connectionType, Connection connectionInfo, ApplicationGroup subType)
        {
            // The binding is chosen by the connectionType argument, not by
            // connectionInfo.ConnectionType. This lets a caller test a connection against another
            // kind, whose section of connectionInfo is then read, for example connectionInfo.VPN
            // for ConnectionType.VPN.
            BindingSelector p = new BindingSelector(connectionType, connectionInfo);
            // A null sub-type gives false before any binding runs. This guard matters for
            // DataEntryBinding, whose Matches has no null check of its own.
            if (subType != null)
            {
                return(p.Matches(subType));
            }
            return false;
 
        }

        /// <summary>
        /// Checks if the connection type is supported for the specified sub-type.
        /// </summary>
        /// <param name="connectionInfo">The connection.</param>
        /// <param name="subType">The sub-type of the connection information.</param>
        /// <returns>true if this connection type is supported; otherwise false.</returns>
        public bool Matches(Connection connectionInfo, ApplicationGroup subType)
        {
            // This constructor reads connectionInfo.ConnectionType at once, so connectionInfo must
            // not be null even when subType is.
            BindingSelector p = new BindingSelector(connectionInfo);
            if (subType != null)
            {
                return (p.Matches(subType));
            }
            return false;
        }

        /// <summary>
        /// Sets the connection host.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="value">The value.</param>
        public virtual void SetHost(Connection connection, string value)
        {
        }

        /// <summary>
        /// Setters in the base are no-ops, so values written through a resolver that does not
        /// override them are dropped silently.
        /// </summary>
        public virtual void SetPassword(Connection connection, string password)
        {
        }

        public virtual void SetDomainName(Connection connection, string value)
        {
        }

        /// <summary>
        /// Both TrySetPassword overloads return false without touching the connection unless
        /// overridden.
        /// </summary>
        public virtual bool TrySetPassword(Connection connection, string password)
        {
            return false;
        }

        public virtual bool TrySetPassword(Connection connection, SecureString password)
        {
            return false;
        }

        public virtual void SetPort(Connection connection, int port)
        {
        }

        public virtual void SetPath(Connection connection, string path)
        {
        }

        public virtual void SetUserName(Connection connection, string value)
        {
        }

        /// <summary>
        /// Picks the registered resolver that handles a whole connection kind, keyed by the closed
        /// ConnectionTypeFactory type.
        /// </summary>
        private IConnectionTypeSync GetSource(ConnectionType connectionType)
        {
            BindingSelector selector = new BindingSelector(connectionType);
            // Works without a connection, since every binding returns fixed types from EnumType
            // and KindType. VPN gives ConnectionTypeFactory<VPNApplication,
            // VpnApplicationDescriptor>; any unlisted kind gives
            // ConnectionTypeFactory<ConnectionType, ConnectionHandler>. The cast throws if the
            // registered instance does not implement IConnectionTypeSync.
            return (IConnectionTypeSync)ConnectionTypeRegistry.GetInstance(typeof(ConnectionTypeFactory<,>).MakeGenericType(new Type[] { selector.EnumType, selector.KindType }));
        }

        /// <summary>
        /// Common base for the per-kind bindings; each subclass decides which section of Connection
        /// supplies the kind value and sub-type.
        /// </summary>
        private abstract class ConnectionBindingBase : IConnectionBinding
        {
            public abstract string SubType { get; }

            public abstract Type KindType { get; }

            public abstract object KindValue { get; }

            public abstract Type EnumType { get; }

            public abstract bool Matches(ApplicationGroup subType);

            protected ConnectionBindingBase()
            {
            }

            /// <summary>
            /// Left null by the constructor and set by BindingSelector afterwards. SubType,
            /// KindValue and Matches dereference it, so they throw until it is assigned.
            /// </summary>
            public Connection Connection { get; set; }
        }

        /// <summary>
        /// Chooses a binding from a ConnectionType and forwards every IConnectionBinding member to
        /// it, hiding the concrete binding class from callers.
        /// </summary>
        private sealed class BindingSelector : IConnectionBinding
        {
            private readonly ConnectionBindingBase binding;

            public BindingSelector(Connection connection)
                : this(connection.ConnectionType)
            {
                // The chained constructor has already created the binding from
                // connection.ConnectionType; only the connection still has to be attached.
                binding.Connection = connection;
            }

            public BindingSelector(ConnectionType connectionType)
            {
                // Seven kinds get a dedicated binding; any other ConnectionType value, including
                // ones added later to the enum, falls through to GenericBinding.
                switch (connectionType)
                {
                    case ConnectionType.VPN:
                        binding = new VpnBinding();
                        break;
                    case ConnectionType.Group:
                        binding = new GroupBinding();
                        break;
                    case ConnectionType.DataEntry:
                        binding = new DataEntryBinding();
                        break;
                    case ConnectionType.Document:
                        binding = new DocumentBinding();
                        break;
                    case ConnectionType.Credential:
                        binding = new CredentialBinding();
                        break;
                    case ConnectionType.Contact:
                        binding = new ContactBinding();
                        break;
                    case ConnectionType.SessionTool:
                        binding = new ToolBinding();
                        break;
                    default:
                        binding = new GenericBinding();
                        break;
                }
            }

            public BindingSelector(ConnectionType connectionType, Connection connection)
                : this(connectionType)
            {
                // Here the binding comes from the explicit connectionType, which may differ from
                // connection.ConnectionType.
                binding.Connection = connection;
            }

            public string SubType
            {
                get { return binding.SubType; }
            }

            public Type KindType
            {
                get { return binding.KindType; }
            }

            public object KindValue
            {
                get { return binding.KindValue; }
            }

            public Type EnumType
            {
                get { return binding.EnumType; }
            }

            public bool Matches(ApplicationGroup subType)
            {
                return binding.Matches(subType);
            }
        }

        /// <summary>
        /// Reads the kind and sub-type straight from the top-level fields of the connection, for
        /// kinds without their own section.
        /// </summary>
        private sealed class GenericBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                get { return Connection.ConnectionSubType; }
            }

            public override Type KindType
            {
                get { return typeof(ConnectionHandler); }
            }

            public override object KindValue
            {
                get { return Connection.ConnectionType; }
            }

            public override Type EnumType
            {
                get { return typeof(ConnectionType); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                if (subType != null)
                {
                    // IsOfType receives the boxed ConnectionType value and the sub-type string, so
                    // the descriptor can test both the kind and the variant.
                    return subType.IsOfType(KindValue, SubType);
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the contact type and sub-type from the connection's MetaInformation section.
        /// </summary>
        private sealed class ContactBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                get { return Connection.MetaInformation.ConnectionSubType; }
            }

            public override Type KindType
            {
                get { return typeof(ContactConnectionTypeDescriptor); }
            }

            public override object KindValue
            {
                get { return Connection.MetaInformation.ContactType; }
            }

            public override Type EnumType
            {
                get { return typeof(ContactConnectionType); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                if (subType != null)
                {
                    return subType.IsOfType(KindValue, SubType);
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the credential type and sub-type from the connection's Credentials section.
        /// </summary>
        private sealed class CredentialBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                get { return Connection.Credentials.ConnectionSubType; }
            }

            public override Type KindType
            {
                get { return typeof(CredentialItem); }
            }

            public override object KindValue
            {
                get { return Connection.Credentials.CredentialType; }
            }

            public override Type EnumType
            {
                get { return typeof(CredentialResolverConnectionType); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                if (subType != null)
                {
                    return subType.IsOfType(KindValue, SubType);
                }
                return false;
            }
        }

        /// <summary>
        /// A data entry can carry several type and sub-type pairs, so matching does not go through
        /// the single values below.
        /// </summary>
        private sealed class DataEntryBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                // SubType and KindValue come from GetConnectionSubType and GetConnectionType.
                // Those values serve the registry lookup, while Matches uses ConnectionTypeInfos
                // instead.
                get { return Connection.DataEntry.GetConnectionSubType(); }
            }

            public override Type KindType
            {
                get { return typeof(DataEntryConnectionTypeDescriptor); }
            }

            public override object KindValue
            {
                get { return Connection.DataEntry.GetConnectionType(); }
            }

            public override Type EnumType
            {
                get { return typeof(DataEntryConnectionType); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                // Returns true on the first pair the descriptor accepts and false if the list is
                // empty. For example, with entries (A, "x") and (B, "y"), a descriptor accepting
                // only B/"y" matches on the second pass.
                foreach (DataEntryConnectionTypeInfo info in Connection.DataEntry.ConnectionTypeInfos)
                {
                    // There is no null check on subType here; a null subType with a non-empty list
                    // throws, which the public Matches overloads prevent.
                    if (subType.IsOfType(info.DataEntryConnectionType, info.SubConnectionType))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Takes the document type and sub-type from the connection's Document section.
        /// </summary>
        private sealed class DocumentBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                get { return Connection.Document.ConnectionSubType; }
            }

            public override Type KindType
            {
                get { return typeof(DocumentConnectionTypeDescriptor); }
            }

            public override object KindValue
            {
                get { return Connection.Document.DocumentType; }
            }

            public override Type EnumType
            {
                get { return typeof(DocumentConnectionType); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                if (subType != null)
                {
                    return subType.IsOfType(KindValue, SubType);
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the group type and sub-type from the connection's GroupDetails section.
        /// </summary>
        private sealed class GroupBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                get { return Connection.GroupDetails.ConnectionSubType; }
            }

            public override Type KindType
            {
                get { return typeof(GroupConnectionTypeDescriptor); }
            }

            public override object KindValue
            {
                get { return Connection.GroupDetails.GroupType; }
            }

            public override Type EnumType
            {
                get { return typeof(GroupConnectionType); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                if (subType != null)
                {
                    return subType.IsOfType(KindValue, SubType);
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the session tool type and sub-type from the connection's Tools section.
        /// </summary>
        private sealed class ToolBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                get { return Connection.Tools.ConnectionSubType; }
            }

            public override Type KindType
            {
                get { return typeof(SessionToolConnectionTypeDescriptor); }
            }

            public override object KindValue
            {
                get { return Connection.Tools.ConnectionType; }
            }

            public override Type EnumType
            {
                get { return typeof(SessionToolConnectionType); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                if (subType != null)
                {
                    return subType.IsOfType(KindValue, SubType);
                }
                return false;
            }
        }

        /// <summary>
        /// Unlike the other bindings, the VPN section names its fields Application and
        /// ApplicationSubType, and those act as the kind value and sub-type.
        /// </summary>
        private sealed class VpnBinding : ConnectionBindingBase
        {
            public override string SubType
            {
                get { return Connection.VPN.ApplicationSubType; }
            }

            public override Type KindType
            {
                get { return typeof(VpnApplicationDescriptor); }
            }

            public override object KindValue
            {
                get { return Connection.VPN.Application; }
            }

            public override Type EnumType
            {
                get { return typeof(VPNApplication); }
            }

            public override bool Matches(ApplicationGroup subType)
            {
                if (subType != null)
                {
                    return subType.IsOfType(KindValue, SubType);
                }
                return false;
            }
        }

        /// <summary>
        /// Shared contract of the selector and the bindings, so BindingSelector can mirror each
        /// member one to one.
        /// </summary>
        private interface IConnectionBinding
        {
            string SubType { get; }

            Type KindType { get; }

            object KindValue { get; }

            Type EnumType { get; }

            bool Matches(ApplicationGroup subType);
        }
    }
}
