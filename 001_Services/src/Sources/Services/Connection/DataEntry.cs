/*
 * Holds two registries of data-entry types: descriptors for the supported connection kinds and a
 * list of ready-made web login templates. It then answers questions about data-entry connections
 * from them. The static constructor fills both lists once, and add-ons can later append
 * descriptors through RegisterAddOn. Descriptor lookups (FindDescriptor, IsConnectionTypeValid,
 * GetClipboardActions) scan the descriptor list in registration order, so the first match wins.
 * GetOpenMode maps a connection's default action, and sometimes its display mode, to how the
 * connection opens. The remaining methods pass formatting to ConnectionTextFormatter and write
 * audit entries through Logger, and each of those does nothing when the connection is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    /// <summary>
    /// Every member is static, so all callers share the two lists below for the life of the
    /// process.
    /// </summary>
    public static class DataEntryRegistry
    {
        #region Members

        /// <summary>
        /// Descriptor list in registration order: first the built-ins from ApplicationPresets, then
        /// add-ons in the order RegisterAddOn accepted them. It is never sorted, so this order
        /// decides which descriptor FindDescriptor returns and how GetClipboardActions orders its
        /// results.
        /// </summary>
        private static readonly List<DataEntryConnectionTypeDescriptor> _datasource;
        /// <summary>
        /// Web login templates, filled only during static construction and then sorted by name;
        /// nothing here adds to it afterwards.
        /// </summary>
        private static readonly List<ConnectionTemplate> _presets;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once, before the first use of any member. An exception thrown by a descriptor
        /// constructor or an icon load here surfaces as a TypeInitializationException, and the
        /// class cannot be used after that.
        /// </summary>
        static DataEntryRegistry()
        {
            _datasource = new List<DataEntryConnectionTypeDescriptor>();
            _presets = new List<ConnectionTemplate>();

            // Despite its name, this call fills the descriptor list, not the template list.
            ApplicationPresets();
            WebBrowserPresets();
            // Ordinal comparison sorts by character code, so case matters: "ICloud" comes before
            // "Imdb" because 'C' (67) is less than 'm' (109). Add-on descriptors are not affected,
            // because this sort touches only templates.
            _presets.Sort((x, y) => string.CompareOrdinal(x.Name, y.Name));

        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the list of supported data entry connection types
        /// </summary>
        public static DataEntryConnectionTypeDescriptor[] Descriptors
        {
            // ToArray copies the list into a new array, so callers cannot add or remove registry
            // entries through it, though the descriptor objects themselves are shared.
            get { return _datasource.ToArray(); }
        }

        /// <summary>
        /// Returns the list of supported data entry connection types presets
        /// </summary>
        public static ConnectionTemplate[] Templates
        {
            // The copy is already in ordinal name order because of the sort in the static
            // constructor.
            get { return _presets.ToArray(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new data-entry connection from a template: it is named after the template and
        /// opens the template's first URL. A null template returns null instead of throwing.
        /// </summary>
        public static Connection CreateConnection(ConnectionTemplate preset)
        {
            if (preset == null)
            {
                return null;
            }

            // The second argument differs from the one in the other CreateConnection overload, and
            // the service receives it unchanged.
            var result = ConnectionService2.CreateConnection(ConnectionType.DataEntry, true);
            result.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.StaticUrl, string.Empty));
            result.Name = preset.Name;
            // With this action GetOpenMode always returns JetEmbeddedSingle, so connections made
            // from templates open embedded whatever the display mode.
            result.DataEntry.DefaultAction = DataEntryAction.LinkedApplication;
            // Takes only the first URL; the template must have at least one, or the indexer
            // throws.
            result.DataEntry.Url = preset.Urls[0];
            return result;
        }

        /// <summary>
        /// Makes a bare data-entry connection carrying one connection-type entry with an empty
        /// subtype, which matches descriptors whose subtype name is empty in FindDescriptor.
        /// </summary>
        public static Connection CreateConnection(DataEntryConnectionType dataEntryType)
        {
            var result = ConnectionService2.CreateConnection(ConnectionType.DataEntry, false);
            result.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(dataEntryType, string.Empty));
            return result;
        }
		
		/// <summary>
		/// Returns the first registered descriptor whose type matches and whose subtype name
		/// matches without regard to case, or null if none does. Every descriptor in the list must
		/// implement ISubTypedDocumentHandler, or the cast throws.
		/// </summary>
		public static DataEntryConnectionTypeDescriptor FindDescriptor(DataEntryConnectionType type, string subConnectionType)
        {
            // A null subtype is treated as empty, so it matches descriptors whose subtype name is
            // empty.
            if (subConnectionType == null) subConnectionType = string.Empty;
            // Scans in registration order, so a built-in descriptor wins over an add-on with the
            // same type and subtype, and the first of two identical add-ons wins.
            foreach (var descr in _datasource)
            {
                if (descr.ConnectionType == type)
                {
                    // Both sides are upper-cased before comparing, so "abc" matches a descriptor
                    // named "ABC".
                    if (((ISubTypedDocumentHandler)descr).SubConnectionTypeName.ToUpper() == subConnectionType.ToUpper())
                    {
                        return descr;
                    }
                }

            }

            return null;
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Reduces any display mode to one of two values. An explicit RDMLikeDisplayMode or
        /// ExternalApplication is returned unchanged. Any other mode defers to the user's
        /// DefaultDataEntryDisplayMode preference.
        /// </summary>
        public static ConnectionDisplayMode ResolveDisplayMode(ConnectionDisplayMode displayMode)
        {
            if (displayMode == ConnectionDisplayMode.RDMLikeDisplayMode)
                return ConnectionDisplayMode.RDMLikeDisplayMode;
            if (displayMode == ConnectionDisplayMode.ExternalApplication)
                return ConnectionDisplayMode.ExternalApplication;
            // Reached only for modes other than the two explicit ones. The current options are
            // read on each call, so a changed preference takes effect on the next resolution.
            var preferences = OptionManager.CurrentOption;
            var preferredMode = preferences.DefaultDataEntryDisplayMode;
            // Only an ExternalApplication preference gives external; any other preferred value
            // gives the embedded mode.
            if (preferredMode == ConnectionDisplayMode.ExternalApplication)
                return ConnectionDisplayMode.ExternalApplication;
            return ConnectionDisplayMode.RDMLikeDisplayMode;
        }

        /// <summary>
        /// Chooses how a data-entry connection opens from its DefaultAction. A null connection, or
        /// an action without a case below, gives Normal.
        /// </summary>
        public static OpenConnectionMode GetOpenMode(Connection connection)
        {
            if (connection == null)
            {
                return OpenConnectionMode.Normal;
            }
            switch (connection.DataEntry.DefaultAction)
            {
                // With no action set, a connection opens its URL only when it supports StaticUrl
                // and UrlMain is non-empty. Otherwise control breaks out and falls through to
                // Normal.
                case DataEntryAction.None:
                    if (connection.DataEntry.SupportsConnectionType(DataEntryConnectionType.StaticUrl))
                    {
                        if (!string.IsNullOrEmpty(connection.DataEntry.UrlMain))
                        {
                            if (ResolveDisplayMode(connection.DisplayMode) == ConnectionDisplayMode.RDMLikeDisplayMode)
                                return OpenConnectionMode.JetEmbeddedSingle;
                            return OpenConnectionMode.External;
                        }
                    }
                    break;
                // Follows the resolved display mode: the embedded mode gives JetEmbeddedSingle and
                // external gives External. For example, a connection with an unspecified mode and
                // an ExternalApplication preference returns External.
                case DataEntryAction.ApplicationLogin:
                    if (ResolveDisplayMode(connection.DisplayMode) == ConnectionDisplayMode.RDMLikeDisplayMode)
                        return OpenConnectionMode.JetEmbeddedSingle;
                    return OpenConnectionMode.External;
                // Unlike ApplicationLogin, this ignores the display mode completely.
                case DataEntryAction.LinkedApplication:
                    return OpenConnectionMode.JetEmbeddedSingle;
                case DataEntryAction.StaticUrl:
                    return OpenConnectionMode.External;
                case DataEntryAction.WebLogin:
                    return OpenConnectionMode.WebLogin;
                case DataEntryAction.ExportCsv:
                    return OpenConnectionMode.ExportCsv;
                case DataEntryAction.ViewConnectionString:
                    return OpenConnectionMode.ViewConnectionString;
            }
            // Reached when the None case finds no usable URL, or when the action has no case
            // above.
            return OpenConnectionMode.Normal;
        }

        /// <summary>
        /// Gathers the clipboard actions that apply to a connection from every registered
        /// descriptor, grouped by descriptor in registration order. An action listed by more than
        /// one descriptor appears once per listing.
        /// </summary>
        public static ClipboardAction[] GetClipboardActions(Connection connection)
        {
            List<ClipboardAction> availableCustomActions = new List<ClipboardAction>();
            foreach (var dataEntryType in _datasource)
            {
                foreach (var customAction in dataEntryType.ClipboardCustomActions)
                {
                    // The connection is passed through unchecked, so each action's IsAvailable
                    // decides what a null connection means.
                    if (customAction.IsAvailable(connection))
                    {
                        availableCustomActions.Add(customAction);
                    }
                }
            }
            // Returns an empty array, not null, when no action is available.
            return availableCustomActions.ToArray();
        }

        #endregion

        #region Copy Utilities

        public static string GetFormattedName(Connection connection)
        {
            return ConnectionTextFormatter.FormatName(connection);
        }

        public static string GetFormattedAddress(Connection connection)
        {
            return ConnectionTextFormatter.FormatAddress(connection);
        }

        public static string GetFormattedPath(Connection connection)
        {
            return ConnectionTextFormatter.FormatPath(connection);
        }

        /// <summary>
        /// Returns 0 for every connection; the argument is not read.
        /// </summary>
        public static int GetDefaultOrder(Connection connection)
        {
            return 0;
        }

        public static string GetFormattedUrl(Connection connection)

        {
            return ConnectionTextFormatter.FormatUrl(connection);
        }

        /// <summary>
        /// Gives the same text as GetFormattedName.
        /// </summary>
        public static string GetDisplayName(Connection connection)
        {
            return GetFormattedName(connection);
        }

        /// <summary>
        /// Builds a lookup key by joining a fixed prefix, the enum value's name and the support
        /// string with no separator. For example, StaticUrl and "X" give "DataEntry_StaticUrlX". A
        /// null support string adds nothing, and an undefined enum value appears as its number.
        /// </summary>
        public static string BuildDescriptorKey(DataEntryConnectionType type, string support)
        {
            return @"DataEntry_" + type + support;
        }

        /// <summary>
        /// True only for a non-null connection of type DataEntry whose data-entry part reports
        /// support for the given type.
        /// </summary>
        public static bool SupportsConnectionType(Connection connection, DataEntryConnectionType type)
        {
            if (connection == null)
            {
                return false;
            }
            // Checked before DataEntry is read, so other connection kinds never reach that part.
            if (connection.ConnectionType != ConnectionType.DataEntry)
                return false;
            return connection.DataEntry.SupportsConnectionType(type);
        }

        /// <summary>
        /// True when every connection-type entry maps to a registered descriptor that may be added
        /// or edited; the connection must be non-null. An empty entry list gives true.
        /// </summary>
        public static bool AllConnectionTypesValid(DataEntryConnection connection)
        {
            foreach (var data in connection.ConnectionTypes)
            {
                // Stops at the first invalid entry, so later entries are not checked.
                if (!IsConnectionTypeValid(data.DataEntryConnectionType, data.SubConnectionType))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// An unregistered type and subtype pair is invalid; for a registered pair,
        /// ConnectionActionRules.CanAddOrEdit decides.
        /// </summary>
        public static bool IsConnectionTypeValid(DataEntryConnectionType connectionType, string subtype)
        {
            var descriptor = FindDescriptor(connectionType, subtype);
            if (descriptor != null)
                return ConnectionActionRules.CanAddOrEdit(descriptor);
            return false;
        }

        /// <summary>
        /// Appends a descriptor wrapping the add-on, so FindDescriptor and GetClipboardActions see
        /// it from then on. A null add-on, or one whose AddOnID is an empty Guid, is ignored
        /// without error.
        /// </summary>
        public static void RegisterAddOn(IDataEntryAddOn addOn, bool isAddOn)
        {
            if (addOn == null || addOn.AddOnID == Guid.Empty)
            {
                return;
            }
            // No duplicate check is made: registering the same add-on twice adds two descriptors,
            // and lookups return the first one.
            var item = new AddOnConnectionTypeDescriptor(addOn);
            ((ISubTypedDocumentHandler)item).IsAddOn = isAddOn;
            // Appended after the built-ins and left unsorted, so a built-in with the same type and
            // subtype still wins in FindDescriptor.
            _datasource.Add(item);
        }
        #endregion

        #region Description Logging

        /// <summary>
        /// Takes a plain comment string rather than a ConnectionComment, and files the entry in the
        /// ViewPassword category.
        /// </summary>
        public static void LogSuppliedCredentials(Connection connection, string comment)
        {
			if (connection == null) return;
            Logger.Log(connection, ApplicationLabels.LogMessage_SuppliedUsernamePasswordToWebLogin, comment, ConnectionLogMessage.ViewPassword);
        }

        /// <summary>
        /// Each ConnectionComment-based logger below follows this pattern: a missing description
        /// logs with a null comment instead of failing.
        /// </summary>
        public static void LogConnectionStringViewed(Connection connection, ConnectionComment description)
        {
            if (connection == null) return;
            string comment = null;
            if (description != null)
            {
                comment = description.Comment;
            }
            Logger.Log(connection, ApplicationLabels.ConnectionLogMessage_ConnectionStringViewed, comment, ConnectionLogMessage.ConnectionStringViewed);
        }

        /// <summary>
        /// The description is inserted into the label's format string, and no comment is logged.
        /// </summary>
        public static void LogCopiedToClipboard(Connection connection, string desc)
        {
			if (connection == null) return;
			Logger.Log(connection, string.Format(ApplicationLabels.LogMessage_CopiedXToClipboard, desc), null, ConnectionLogMessage.Information);
        }

        /// <summary>
        /// When a domain is given it is appended in parentheses; for example, domain "CORP" gives
        /// the label followed by " (CORP)". A null or empty domain leaves the label as is.
        /// </summary>
        public static void LogCopiedDomain(Connection connection, ConnectionComment description, string domain)
        {
            if (connection == null) return;
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }

            string text = ApplicationLabels.LogMessage_CopiedDomainToClipboard;
            if (!string.IsNullOrEmpty(domain))
            {
                text += string.Format(" ({0})", domain);
            }
            Logger.Log(connection, text, comm, ConnectionLogMessage.Information);
        }

        /// <summary>
        /// Same text building as LogCopiedDomain, but logged under ViewPassword so password copies
        /// are filed with password views.
        /// </summary>
        public static void LogCopiedPassword(Connection connection, ConnectionComment description, string domain)
        {
			if (connection == null) return;
            string text = ApplicationLabels.LogMessage_CopiedPasswordToClipboard;
            if (!string.IsNullOrEmpty(domain))
            {
                text += string.Format(" ({0})", domain);
            }
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }
            Logger.Log(connection, text, comm, ConnectionLogMessage.ViewPassword);
        }

        public static void LogCopiedSerial(Connection connection, ConnectionComment description)
        {
            if (connection == null) return;
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }
            Logger.Log(connection, ApplicationLabels.LogMessage_CopiedSerialToClipboard, comm, ConnectionLogMessage.Information);
        }

        /// <summary>
        /// Same domain suffix rule as LogCopiedDomain, logged as Information.
        /// </summary>
        public static void LogCopiedUsername(Connection connection, ConnectionComment description, string domain)
        {
			if (connection == null) return;
            string text = ApplicationLabels.LogMessage_CopiedUsernameToClipboard;
            if (!string.IsNullOrEmpty(domain))
            {
                text += string.Format(" ({0})", domain);
            }
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }
            Logger.Log(connection, text, comm, ConnectionLogMessage.Information);
        }

        /// <summary>
        /// Writes the entry on conn, the connection that supplied the credentials, naming the
        /// connection that used them and the localized destination. Only connection is checked for
        /// null; conn must be non-null because its ID is read.
        /// </summary>
        public static void LogCredentialUsage(Connection conn, Connection connection, CredentialRepositoryDestination destination)
        {
			if (connection == null) return;
            // A connection that uses its own credentials is not logged.
            if (conn.ID == connection.ID)
            {
                return;
            }
            Logger.LogMessage(conn, string.Format(ApplicationLabels.LogMessage_UsedByConnectionXDestinationY, connection.Name, Localization.LocalizeEnum(destination)), true);
        }

        /// <summary>
        /// Logged under its own TypingMacroExecuted category, not Information.
        /// </summary>
        public static void LogTypingMacro(Connection connection, ConnectionComment description)
        {
			if (connection == null) return;
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }
            Logger.Log(connection, ApplicationLabels.ConnectionLogMessage_TypingMacroExecuted, comm, ConnectionLogMessage.TypingMacroExecuted);
        }

        /// <summary>
        /// Logged as Information, so it is not filed with the ViewPassword entries.
        /// </summary>
        public static void LogCredentialsUsedForLogin(Connection connection, ConnectionComment description)
        {
			if (connection == null) return;
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }
            Logger.Log(connection, ApplicationLabels.LogMessage_UsedUsernamePasswordForLogin, comm, ConnectionLogMessage.Information);
        }

        /// <summary>
        /// The three PowerShell loggers take no comment. Only the password one uses ViewPassword;
        /// domain and username reads are Information.
        /// </summary>
        public static void LogDomainReadInPowerShell(Connection connection)
        {
            if (connection == null) return;
            Logger.Log(connection, ApplicationLabels.LogMessage_DomainWasReadInPowerShell, null, ConnectionLogMessage.Information);
        }

        public static void LogPasswordReadInPowerShell(Connection connection)
        {
            if (connection == null) return;
            Logger.Log(connection, ApplicationLabels.LogMessage_PasswordWasReadInPowerShell, null, ConnectionLogMessage.ViewPassword);
        }

        public static void LogUsernameReadInPowerShell(Connection connection)
        {
            if (connection == null) return;
            Logger.Log(connection, ApplicationLabels.LogMessage_UsernameWasReadInPowerShell, null, ConnectionLogMessage.Information);
        }

        /// <summary>
        /// The description is optional, so callers without a comment can pass only the connection.
        /// </summary>
        public static void LogPasswordViewed(Connection connection, ConnectionComment description = null)
        {
			if (connection == null) return;
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }
            Logger.Log(connection, ApplicationLabels.ConnectionLogMessage_PasswordViewed, comm, ConnectionLogMessage.ViewPassword);
        }

        /// <summary>
        /// Logged as Information, unlike LogSuppliedCredentials, which uses ViewPassword.
        /// </summary>
        public static void LogUsedInWebLogin(Connection connection, ConnectionComment description)
        {
			if (connection == null) return;
            string comm = null;
            if (description != null)
            {
                comm = description.Comment;
            }
            Logger.Log(connection, ApplicationLabels.LogMessage_UsedUsernamePasswordInWebLogin, comm, ConnectionLogMessage.Information);
        }
        #endregion

        #region Presets

        /// <summary>
        /// Creates one web login template with the HTML identifiers of its username, password and
        /// submit fields, then appends it. Null, an empty string or a name in those fields is
        /// stored exactly as given.
        /// </summary>
        private static void AddPreset(string url, string name, string iconName, DataEntryTemplateGroup group, ImageResource icon, string husername, string hpassword, string hsubmit = null)
        {
            var preset = new ConnectionTemplate(url, name, iconName, group, icon);
            preset.HtmlUserNameOrID = husername;
            preset.HtmlPasswordNameOrID = hpassword;
            preset.HtmlSubmitNameOrID = hsubmit;
            // Appended unsorted; the static constructor's final sort sets the order callers see.
            _presets.Add(preset);
        }

        /// <summary>
        /// Registers the built-in descriptors, thirteen in this order. The order sets which
        /// descriptor FindDescriptor picks first and how GetClipboardActions groups its output.
        /// </summary>
        private static void ApplicationPresets()
        {
            _datasource.Add(new UsernamePasswordConnectionTypeDescriptor());
            _datasource.Add(new StaticUrlConnectionTypeDescriptor());
            _datasource.Add(new BankInformationConnectionTypeDescriptor());
            _datasource.Add(new CreditCardConnectionTypeDescriptor());
            _datasource.Add(new EmailAccountConnectionTypeDescriptor());
            _datasource.Add(new SoftwareConnectionTypeDescriptor());
            _datasource.Add(new SecureNoteConnectionTypeDescriptor());
            _datasource.Add(new PassportConnectionTypeDescriptor());
            _datasource.Add(new WifiConnectionTypeDescriptor());
            _datasource.Add(new ConnectionStringConnectionTypeDescriptor());
            _datasource.Add(new ContactInformationConnectionTypeDescriptor());
            _datasource.Add(new ServerWithExternalCredentialConnectionTypeDescriptor());
            _datasource.Add(new InvoiceConnectionTypeDescriptor());
        }

        /// <summary>
        /// Each call in these group methods adds one template under the group named in its
        /// arguments. The order of calls does not matter, because the list is sorted by name
        /// afterwards.
        /// </summary>
        private static void BankingPresets()
        {
            AddPreset(@"https://onlinebanking.bankofamerica.com/cgi-bin/ssocgi.pl", "Bank of America", "BankofAmericaLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.BankofAmericaLarge), "ONLINE.ID1", null, "repcb");
            AddPreset(@"https://bank.barclays.co.uk/olb/authlogin/loginAppContainer.do", "Barclays", "BarclaysLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.BarclaysLarge), "j_username", null, string.Empty);
            AddPreset(@"https://secure01a.chase.com/web/auth/?state=dashboard#/logon/logon/chaseOnline", "Chase", "ChaseLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.ChaseLarge), "usrname", "password", string.Empty);
            AddPreset(@"https://www.cibconline.cibc.com/ebm-resources/online-banking/client/index.html#/signon", "CIBC", "CIBCLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.CIBCLarge), "card", "password-clear", "SIGNON");
            AddPreset(@"https://online.citibank.com/US/JPS/portal/Index.do", "Citigroup", "CitigroupLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.CitigroupLarge), "SignonInput", "PasswordInput", "savesignon");
            AddPreset(@"https://login.gs.com/home/applogin.do?region=canada&target=http://www2.gs.com/private_banking/pg/ca.html", "Goldman Sachs", "GoldmanSachsLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.GoldmanSachsLarge), "email", "password");
            AddPreset(@"https://www.hsbc.ca/1/2/en/index-personal", "HSBC", "HSBCLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.HSBCLarge), null, null);
            AddPreset(@"https://www.ing.ca/app/servicing/bankingHome.html", "ING", "INGLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.INGLarge), "username", null);
            AddPreset(@"https://getconnected.metlife.ca/eBiz/en/MyMetLife/Login.do", "Metlife", "MetlifeLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.MetlifeLarge), null, null);
            AddPreset(@"https://www.morganstanley.com/", "Morgan Stanley", "MorganStanleyLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.MorganStanleyLarge), "userID-input", "passwordValue-input", "ButtonLogonSubmit");
            AddPreset(@"https://www.paypal.com/ca/signin", "Paypal", "PaypalLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.PaypalLarge), "login_email", null);
            AddPreset(@"https://www1.royalbank.com/cgi-bin/rbaccess/rbcgi3m01", "RBC", "RoyalBankLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.RoyalBankLarge), "userID-input", "passwordValue-input", string.Empty);
            AddPreset(@"https://internetbanking.td.com/TDIB/gw/disclaimer/LoginDispatch?INST=YTA3MDE", "TD", "TDBankLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.TDBankLarge), "signon", "_SECURE_password", "signonSubmit");
            AddPreset(@"https://online.wellsfargo.com/signon", "Wells Fargo", "WellsFargoLarge.png", DataEntryTemplateGroup.BankingAccounts, ImageLoader.LoadImage(ImageKey.WellsFargoLarge), "userID-input", "passwordValue-input", "repcb");
        }

        /// <summary>
        /// Templates in the Commerce group; several pass the same identifier for the password and
        /// submit fields, and AddPreset stores both as given.
        /// </summary>
        private static void CommercePresets()
        {
            AddPreset(@"https://www.google.com/adsense/app#home", "Google AdSense", "AdsenseLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.AdsenseLarge), "Email", "Passwd", "Passwd");
            AddPreset(@"https://hesiod.dell.com/index.aspx?a=acct_login&restoBackURL=https://secure.ca.dell.com/dellstore/myaccount.aspx", "Dell", "DellLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.DellLarge), "username", "password", string.Empty);
            AddPreset(@"https://www.godaddy.com/my-account/my-products/all?ci=52422", "GoDaddy", "GoDaddyLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.GoDaddyLarge), "username", "password", "password");
            AddPreset(@"https://accounts.googlecloudstorage.com/ServiceLogin?service=toolbar&hd=&ltmpl=toolbar&continue=http://toolbar.google.com/T3/intl/fr/login_success.html&nui=1", "GoogleApps", "GoogleAppsLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.GoogleAppsLarge), null, null);
            AddPreset(@"https://secure.logmein.com/welcome.aspx", "LogMeIn", "LogMeInLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.LogMeInLarge), "UserName", "Password", "BtnLogin");
            AddPreset(@"https://msdn.microsoft.com/subscriptions/securedownloads/?noredirect=true", "MSDN", "MSDNLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.MSDNLarge), "login", "passwordInput", "passwordInput");
            AddPreset(@"https://portal.office.com/OLS/MySoftware.aspx", "Office365", "Office365Large.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.Office365Large), "login", "passwordInput", "passwordInput");
            AddPreset(@"http://www.regnow.com/account/index.aspx", "Regnow", "RegnowLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.RegnowLarge), "Username", "Password", "Password");
            AddPreset(@"https://na1.salesforce.com/?locale=ca", "Salesforce", "SalesforceLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.SalesforceLarge), "UserName", "password", "Login");
            AddPreset(@"http://www.shareit.com/en/profile.aspx", "Shareit", "ShareitLarge.png", DataEntryTemplateGroup.Commerce, ImageLoader.LoadImage(ImageKey.ShareitLarge), "loginemail", "loginpassword", "loginpassword");
        }

        /// <summary>
        /// Templates in the MailAccess group.
        /// </summary>
        private static void MailPresets()
        {
            AddPreset(@"https://my.screenname.aol.com/_cqr/login/login.psp?sitedomain=mail.aol.com&lang=en&locale=us&authLev=0&route=aol", "Aol", "AolLarge.png", DataEntryTemplateGroup.MailAccess, ImageLoader.LoadImage(ImageKey.AolLarge), "loginId", "loginPassword", "loginPassword");
            AddPreset(@"https://mail.google.com/mail/u/0/#inbox", "Gmail", "GMailLarge.png", DataEntryTemplateGroup.MailAccess, ImageLoader.LoadImage(ImageKey.GMailLarge), "Email", "Passwd", "Passwd");
            AddPreset(@"https://login.live.com/login.srf?id=2855&sru=http://mail.live.com", "Hotmail", "LiveMailLarge.png", DataEntryTemplateGroup.MailAccess, ImageLoader.LoadImage(ImageKey.LiveMailLarge), "login", "passwd", "passwd");
            AddPreset(@"https://login.yahoo.com/?.src=ym&.intl=ca&.done=https%3A//mail.yahoo.com/", "Yahoo", "YahooLarge.png", DataEntryTemplateGroup.MailAccess, ImageLoader.LoadImage(ImageKey.YahooLarge), "username", "password", "password");
        }

        /// <summary>
        /// Templates in the SocialNetwork group.
        /// </summary>
        private static void SocialNetworkPresets()
        {
            AddPreset(@"http://www.flickr.com/signin/", "Flickr", "FlickrLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.FlickrLarge), "username", "passwd", "passwd");
            AddPreset(@"https://www.dailymotion.com/ca-en", "DailyMotion", "DailyMotionLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.DailyMotionLarge), "username", "password", "password");
            AddPreset(@"https://www.dropbox.com/login", "DropBox", "DropBoxLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.DropBoxLarge), "login_email", "login_password", "srp_password");
            AddPreset(@"https://www.evernote.com/Login.action", "Evernote", "EvernoteLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.EvernoteLarge), "username", "password", "password");
            AddPreset(@"https://itunes.apple.com/us/genre/ios/id36?mt=8", "Itune", "ItuneLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.ItuneLarge), "appleId", "password", "userName");
            AddPreset(@"http://www.lastfm.fr/login?target=%2Fuserpage", "LastFm", "LastFmLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.LastFmLarge), "email", "password", "password");
            AddPreset(@"https://www.netflix.com/Login?locale=fr-ca", "Netflix", "NetflixLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.NetflixLarge), "user_auth_string", "user_auth_string", "user_auth_string");
            AddPreset(@"https://www.pandora.com/", "Pandora", "PandoraLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.PandoraLarge), "email", "password", string.Empty);
            AddPreset(@"https://www.picasa.com", "Picasa", "PicasaLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.PicasaLarge), "Email", "Passwd", "Passwd");
            AddPreset(@"https://vimeo.com/log_in", "Vimeo", "VimeoLarge.png", DataEntryTemplateGroup.SocialNetwork, ImageLoader.LoadImage(ImageKey.VimeoLarge), "email", "password", string.Empty);
        }

        /// <summary>
        /// Templates in the Other group; the file name and image key for a template need not match
        /// its display name.
        /// </summary>
        private static void OtherPresets()
        {
            AddPreset(@"https://accounts.icloud.com/", "ICloud", "ICloudLarge.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.ICloudLarge), "appleId", "password", string.Empty);
            AddPreset(@"https://myaccount.google.com/intro/security", "Google", "Blogger.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.BloggerLarge), "Email", "Passwd", "Passwd");
            AddPreset(@"https://www.craigslist.org/login", "Craigslist", "Craigslist.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.CraigslistLarge), "email", "password", string.Empty);
            AddPreset(@"http://digg.com/login", "Digg", "Digg.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.DiggLarge), "username", "password", "submit");
            AddPreset(@"https://www.facebook.com/settings?tab=security", "Facebook", "FacebookLarge.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.FacebookLarge), "email", "pass", "login");
            AddPreset(@"http://www.imdb.com/registration/signin", "Imdb", "ImdbLarge.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.ImdbLarge), "email", "password", string.Empty);
            AddPreset(@"https://www.linkedin.com/uas/login", "LinkedIn", "LinkedInLarge.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.LinkedInLarge), "session_key", "session_password", "password");
            AddPreset(@"https://login.live.com/", "Live", "LiveLarge.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.LiveLarge), "login", "passwordInput", "passwordInput");
            AddPreset(@"https://myspace.com/?redirdone=1", "MySpace", "MySpace.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.MySpaceLarge), "email", "password");
            AddPreset(@"https://504.reddit.com/refresh", "Reddit", "Reddit.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.RedditLarge), "user", "passwd", string.Empty);
            AddPreset(@"https://accounts.skype.com/login", "Skype", "Skype.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.SkypeLarge), "loginname", "password", "password");
            AddPreset(@"https://store.steampowered.com/login/", "Steam", "Steam.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.SteamLarge), "input_username", "input_password", string.Empty);
            AddPreset(@"https://www.stumbleupon.com/login", "StumbleUpon", "StumbleUpon.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.StumbleUponLarge), null, null);
            AddPreset(@"https://www.tumblr.com/login", "Tumblr", "Tumblr.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.TumblrLarge), "login_email", "login_password", string.Empty);
            AddPreset(@"https://twitter.com", "Twitter", "Twitter.png", DataEntryTemplateGroup.Other, ImageLoader.LoadImage(ImageKey.TwitterLarge), "username", "password", "BtnLogin");
        }

        /// <summary>
        /// Templates in the Shopping group.
        /// </summary>
        private static void ShoppingPresets()
        {
            AddPreset(@"https://www.amazon.com/ap/signin?_encoding=UTF8&openid.assoc_handle=amazon_desktop&openid.claimed_id=http%3A%2F%2Fsignin.amazon.com%2Fdesktop&openid.identity=http%3A%2F%2Fsignin.amazon.com%2Fdesktop&openid.mode=checkid_setup&openid.ns=http%3A%2F%2Fsignin.amazon.com%2Fnamespace%2F1.0%2Fdesktop&openid.op_endpoint=https%3A%2F%2Fwww.amazon.com%2Fap%2F", "Amazon", "AmazonLarge.png", DataEntryTemplateGroup.Shopping, ImageLoader.LoadImage(ImageKey.AmazonLarge), "email", "password", "ap_password");
            AddPreset(@"https://www.apple.com/", "Apple", "AppleLarge.png", DataEntryTemplateGroup.Shopping, ImageLoader.LoadImage(ImageKey.AppleLarge), null, null);
            AddPreset(@"https://www.ebay.com", "Ebay", "EbayLarge.png", DataEntryTemplateGroup.Shopping, ImageLoader.LoadImage(ImageKey.EbayLarge), "userid", "pass", "sgnBt");
        }

        /// <summary>
        /// Fills only the template list, one group at a time; the descriptor list is not touched
        /// here.
        /// </summary>
        private static void WebBrowserPresets()
        {
            BankingPresets();
            CommercePresets();
            MailPresets();
            SocialNetworkPresets();
            OtherPresets();
            ShoppingPresets();
        }

        #endregion
    }
}
