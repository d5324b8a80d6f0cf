/*
 * Keeps a fixed, ordered list of contact connection handlers, built once by the static
 * constructor, and answers lookups against it. Both FindHandler overloads walk the list in
 * insertion order and return the first handler whose contact type matches and whose vault type
 * equals the requested sub type, compared after null-to-empty conversion and upper-casing.
 * IsSupported builds on that lookup and then asks ConnectionActionRules whether the handler allows
 * adding or editing. BuildContactKey derives a string key from a type and a sub type.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace App
{
    public static class ContactHandlerRegistry
    {
        /// <summary>
        /// Filled only by the static constructor; no member of this class changes it afterwards.
        /// </summary>
        private static readonly List<ContactConnectionTypeDescriptor> _handlers;

        /// <summary>
        /// Returns a new array on each call, so callers can't add or remove entries in the
        /// registry's list.
        /// </summary>
        public static ContactConnectionTypeDescriptor[] Handlers
        {
            get { return _handlers.ToArray(); }
        }

        /// <summary>
        /// Forwards to Diagnostics2.Dialogs with no extra logic here.
        /// </summary>
        public static void ApplyCredentials(CredentialInfo toUpdate, bool updateDataSource)
        {
            Diagnostics2.Dialogs.ApplyCredentials(toUpdate, updateDataSource);
        }

        public static ContactConnectionTypeDescriptor FindHandler(ContactConnectionType type, string subType)
        {
            foreach (ContactConnectionTypeDescriptor handler in _handlers)
            {
                if (handler.ContactType != type)
                {
                    continue;
                }
                // Null and empty sub types compare equal here, and case is ignored: a handler with
                // vault type "abc" matches sub type "ABC".
                if (StringUtils.NullToEmpty((handler as ISubTypedDocumentHandler).VaultType).ToUpper() != StringUtils.NullToEmpty(subType).ToUpper())
                {
                    continue;
                }
                return handler;
            }
            return null;
        }
        public static ContactConnectionTypeDescriptor FindHandler(Connection connection)
        {
            // Only TeamVault connections are looked up; a null connection or any other connection
            // type yields null without scanning the list.
            if (connection == null || connection.ConnectionType != ConnectionType.TeamVault)
            {
                return null;
            }
            foreach (ContactConnectionTypeDescriptor handler in _handlers)
            {
                if (handler.ContactType != connection.MetaInformation.ContactType)
                {
                    continue;
                }
                if (StringUtils.NullToEmpty((handler as ISubTypedDocumentHandler).VaultType).ToUpper() != StringUtils.NullToEmpty(connection.MetaInformation.ConnectionSubType).ToUpper())
                {
                    continue;
                }
                return handler;
            }
            return null;
        }
        /// <summary>
        /// Example: a type with sub type "X" gives the type's name followed by "X", and a null or
        /// empty sub type gives the type name alone. The Vaults type ignores the sub type and puts
        /// a string-table value before its name.
        /// </summary>
        public static string BuildContactKey(ContactConnectionType type, string subType)
        {
            if (type == ContactConnectionType.Vaults)
            {
                return (string.Concat(StringTable.DecodeString(928552), type));
            }
            if (string.IsNullOrEmpty(subType))
            {
                return type.ToString();
            }
            return (type + subType);
        }
        public static bool IsSupported(ConnectionMetaInformation contact)
        {
            ContactConnectionTypeDescriptor handler = FindHandler(contact.ContactType, contact.ConnectionSubType);
            // A missing handler means unsupported, so CanAddOrEdit is reached only with a non-null
            // handler.
            return (handler != null ? ConnectionActionRules.CanAddOrEdit(handler) : false);
        }
        public static bool IsSupported(ContactConnectionType type, string subType)
        {
            ContactConnectionTypeDescriptor handler = FindHandler(type, subType);
            return (handler != null ? ConnectionActionRules.CanAddOrEdit(handler) : false);
        }

        static ContactHandlerRegistry()
        {
            _handlers = new List<ContactConnectionTypeDescriptor>();
            // Runs once, before any member is first used, so every lookup sees the complete list.
            ContactHandlerRegistry.InitializeHandlers();
        }
        /// <summary>
        /// Order matters: lookups return the first match, so an earlier handler wins over a later
        /// one with the same contact type and vault type.
        /// </summary>
        private static void InitializeHandlers()
        {
            _handlers.Add(new ContactHandlerOne());
            _handlers.Add(new ContactHandlerTwo());
            _handlers.Add(new ContactHandlerThree());
            _handlers.Add(new ContactHandlerFour());
            _handlers.Add(new ContactHandlerFive());
            _handlers.Add(new ContactHandlerSix());
            _handlers.Add(new ContactHandlerSeven());
        }
    }
}
