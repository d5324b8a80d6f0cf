/*
 * Opens a configured local folder with xdg-open as an external session. It falls back to the
 * user's personal folder when the folder does not exist or when a remote browse is requested,
 * which is reported as unsupported. Settings are an XML string handled by
 * WindowsExplorerConfiguration: each Get parses it for one field, and each Set returns a freshly
 * serialized copy. Embedding is handed to the base class, and asking for an editor throws.
 */
using App;
using Daldevel;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Diagnostics;
using System.IO;

namespace RemoteDesktopManager.AddOn.WindowsExplorerAddOn
{
    public class WindowsExplorerAddOn : BaseSessionAddOn4
    {
        #region Static Fields

        /// <summary>
        /// Holds the same 32 hex digits as the Guid that AddOnID parses.
        /// </summary>
        public static string ADDON_ID = "A90F242A664E4237BD370E1FB2366449";

        #endregion Static Fields

        #region Constructors

        public WindowsExplorerAddOn()
            : base()
        {

        }

        #endregion Constructors

        #region Public Properties

        public override string AddOnDescription
        {
            get
            {
                return "Browse files and folder on the local or remote machine.";
            }
        }

        public override Guid AddOnID
        {
            get
            {
                return new Guid("A90F242A664E4237BD370E1FB2366449");
            }
        }

        public override string[] Keywords
        {
            get
            {
                return new string[] { "Files" };
            }
        }

        public override ImageResource LargeImage
        {
            get
            {
                return ImageLoader.LoadImage(ImageKey.SessionExplorerLarge);
            }
        }

        public override string Name
        {
            get
            {
                return "Folder";
            }
        }

        public override ImageResource SmallImage
        {
            get
            {
                return ImageLoader.LoadImage(ImageKey.SessionExplorerSmall);
            }
        }

        public override bool SupportCredentialRepository
        {
            get
            {
                return true;
            }
        }

        public override bool SupportCredentials
        {
            get
            {
                return true;
            }
        }

        public override bool SupportEmbedded
        {
            get
            {
                return true;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Puts the given quote on both sides of str. For example, QuoteString of My Docs gives My
        /// Docs wrapped in double quotes. Characters inside str are not changed.
        /// </summary>
        public static string QuoteString(string str, string quote)
        {
            return quote + str + quote;
        }

        public static string QuoteString(string str)
        {
            return QuoteString(str, "\"");
        }

        public override Process ConnectExternal(string parameters)
        {
            var configuration = WindowsExplorerConfiguration.FromXml(parameters);

            // Remote browsing shows a not-supported notice and still starts a process that opens
            // the personal folder, so the caller gets a Process back either way.
            if (configuration.UseRemote)
            {
                Diagnostics2.Dialogs.Show(LabelSource.lblFeatureNotSupported);
                return Process.Start("xdg-open", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            }

            // A folder that does not exist falls back to the personal folder instead of failing.
            // Directory.Exists returns false for a null or empty path, so those cases land here
            // too.
            if (!Directory.Exists(configuration.Folder))
                return Process.Start("xdg-open", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            

            // Quoting keeps a path with spaces as a single argument to xdg-open.
            var quoted = WindowsExplorerAddOn.QuoteString(configuration.Folder);
            return Process.Start("xdg-open", quoted);
        }

        public override IEmbeddedSessionUserControl CreateEmbeddedFrame(string parameters)
        {
            return base.CreateEmbeddedFrame(parameters);
        }

        public override ISessionEditorUserControl CreateEditor()
        {
            // No editor is offered here, so any caller that asks for one gets
            // PlatformNotSupportedException.
            throw new PlatformNotSupportedException();
        }

        public override string GetDomain(string parameters)
        {
            return WindowsExplorerConfiguration.FromXml(parameters).Domain;
        }

        public override string GetHost(string parameters)
        {
            return WindowsExplorerConfiguration.FromXml(parameters).Host;
        }

        public override string GetPassword(string parameters)
        {
            return WindowsExplorerConfiguration.FromXml(parameters).Password;
        }

        public override string GetUserName(string parameters)
        {
            return WindowsExplorerConfiguration.FromXml(parameters).UserName;
        }


        public override string SetDomain(string parameters, string domain)
        {
            var configuration = WindowsExplorerConfiguration.FromXml(parameters);
            configuration.Domain = domain;
            return configuration.ToXml();
        }

        public override string SetHost(string parameters, string host)
        {
            var configuration = WindowsExplorerConfiguration.FromXml(parameters);
            // The value is stored in Folder, so a host set through this method becomes the path
            // that ConnectExternal checks and opens.
            configuration.Folder = host;
            return configuration.ToXml();
        }

        /// <summary>
        /// Each setter returns new XML with one field changed and leaves the input string as it
        /// was.
        /// </summary>
        public override string SetPassword(string parameters, string password)
        {
            var configuration = WindowsExplorerConfiguration.FromXml(parameters);
            configuration.Password = password;
            return configuration.ToXml();
        }

        public override string SetUserName(string parameters, string userName)
        {
            var configuration = WindowsExplorerConfiguration.FromXml(parameters);
            configuration.UserName = userName;
            return configuration.ToXml();
        }
        #endregion Public Methods
    }
}
