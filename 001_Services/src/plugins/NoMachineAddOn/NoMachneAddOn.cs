/*
 * Adds a NoMachine session type that launches the external nxplayer.exe. ConnectExternal finds the
 * install folder via the registry, parses the session parameters XML into a
 * NoMachineConfiguration, and builds a quoted profile-file argument. That argument is either an
 * existing profile path or a .nxs file that CreateProfileFile writes from embedded profile bytes.
 * When a username is set, ModifyXml rewrites the user key in that profile. The credential getters
 * and setters parse the same parameters XML, and the setters serialize it back.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using RemoteDesktopManager.AddOn;
using System.Diagnostics;
using App;

#endregion

namespace RemoteDesktopManager.AddOn.NoMachineAddOn
{
	public class NoMachineAddOn : RemoteDesktopManager.AddOn.BaseSessionAddOn4
	{

		/// <summary>
		/// Parsed into a Guid on every read of AddOnID, so it must stay in a valid Guid format.
		/// </summary>
		public static string ADDON_ID = "7118f603-d921-479e-a9fc-04a6c2e1129b";
		private static string APPLICATION_NAME = "NoMachine";
		private static string APPLICATION_EXECUTABLE = "nxplayer.exe";
		private static string DEFAULT_PATH = @"C:\Program Files (x86)\NoMachine\bin";


        public override string AddOnDescription
        {
            get
            {
                return "Add a NoMachine session type to Remote Desktop Manager";
            }
        }

        public override Guid AddOnID
        {
            get { return new Guid(NoMachineAddOn.ADDON_ID); }
        }

        public override string AddOnVersion
        {
            get
            {
                // GetType() returns the runtime type, so a subclass in another assembly would
                // report that assembly's version.
                System.Reflection.Assembly CurrentAssembly = this.GetType().Assembly;
                System.Reflection.AssemblyName assemblyName = CurrentAssembly.GetName();
                return assemblyName.Version.ToString();
            }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return RemoteDesktopManager.AddOn.SessionAddOnConnectionCategory.Support; }
        }

        public override ImageResource LargeImage
        {
            get { return DataSourceImages.NoMachine; }
        }

        public override string Name
        {
            get { return APPLICATION_NAME; }
        }

        public override ImageResource SmallImage
        {
            get { return DataSourceImages.NoMachine16; }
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

        public override Process ConnectExternal(string parameters)
        {

            string path = App.Diagnostics2.RegistryAccess.GetApplicationPath(APPLICATION_NAME);
            // Treats null, empty, whitespace-only, or any path containing "NotFound" as a missing
            // install; it logs and returns null.
            if (string.IsNullOrEmpty(path) || path.Trim().Length == 0 || path.Contains("NotFound"))
            {
                App.Diagnostics2.Dialogs.LogError(String.Format(Messages.UnableToFindTheXApplicationMakeSureItSInstalled, APPLICATION_NAME), false);
                return null;
            }

            NoMachineConfiguration configuration = NoMachineConfiguration.FromXml(parameters);

            // Create profile file blindly. When the profile is updated by RDM, a new file is re-generated each time.

            RemoteDesktopManager.AddOn.ProcessArgumentBuilder builder = new RemoteDesktopManager.AddOn.ProcessArgumentBuilder(string.Empty);

            // An external profile path is used only when no embedded profile data exists. Embedded
            // data takes precedence, and with neither, nxplayer starts with an empty argument
            // string.
            if (!string.IsNullOrEmpty(configuration.Profile) && configuration.ProfileData == null)
            {
                // A configured external profile that no longer exists on disk aborts the launch
                // rather than starting without it.
                if(!File.Exists(configuration.Profile))
                {
                    App.Diagnostics2.Dialogs.LogError(string.Format(Messages.ExternalProfileFileXNoLongerExists, configuration.Profile), false);
                    return null;
                }

                builder.AddValue(RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(configuration.Profile));
            }
            else if (configuration.ProfileData != null)
            {
                // On an exception, CreateProfileFile returns an empty string, which is still
                // quoted and passed as the argument.
                builder.AddValue(RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(CreateProfileFile(configuration)));
            }

            string nomachineFile = Path.Combine(path, NoMachineAddOn.APPLICATION_EXECUTABLE);

            // This check runs after any profile file is generated, so a missing executable leaves
            // that .nxs file in the add-on folder.
            if (!File.Exists(nomachineFile))
            {
                App.Diagnostics2.Dialogs.ShowError(Messages.UnableToFindNoMachineExecutable, false);
                return null;
            }

            return Process.Start(nomachineFile, builder.ToString());
        }

        public override ISessionEditorUserControl CreateEditor()
        {
                // No editor is provided; every call throws.
                throw new PlatformNotSupportedException();
        }

        public override string GetPassword(string parameters)
        {
            return NoMachineConfiguration.FromXml(parameters).Password;
        }

        public override string GetUserName(string parameters)
        {
            return NoMachineConfiguration.FromXml(parameters).Username;
        }

        public override string SetPassword(string parameters, string password)
        {
            // Each setter parses the parameters, changes one field, and returns the re-serialized
            // XML for the caller to store.
            NoMachineConfiguration configuration = NoMachineConfiguration.FromXml(parameters);
            configuration.Password = password;

            return configuration.ToXml();
        }

        public override string SetUserName(string parameters, string userName)
        {
            NoMachineConfiguration configuration = NoMachineConfiguration.FromXml(parameters);
            configuration.Username = userName;

            return configuration.ToXml();
        }

        /// <summary>
        /// Writes the profile to AddOnPath plus Profile plus ".nxs"; for example, Profile "office"
        /// gives AddOnPath\office.nxs. It returns that path on success, null for a null
        /// configuration, and an empty string after any logged exception.
        /// </summary>
        string CreateProfileFile(NoMachineConfiguration configuration)
        {

            if (configuration == null)
            {
                return null;
            }

            byte[] arrByte = configuration.ProfileData;
            string strProfileName = configuration.Profile;

            string path = Path.Combine(App.Diagnostics2.AppPath.AddOnPath, strProfileName + ".nxs");
            try
            {
                // Any earlier file with the same name is deleted and an empty file is created, so
                // each launch regenerates the profile from the stored bytes.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (File.Create(path))
                { }

                // Decodes every byte except the last with the system default encoding; for 10
                // bytes, only the first 9 are read. An empty array gives a count of -1, which
                // throws and is caught below, returning an empty string.
                string curContents = Encoding.Default.GetString(arrByte, 0, arrByte.Length - 1);
                XmlDocument xmlProfile = new XmlDocument();
                xmlProfile.LoadXml(curContents);

                // No username , no query all structure
                if(!string.IsNullOrEmpty(configuration.Username))
                {
                    ModifyXml(xmlProfile, configuration);
                }

                var str = xmlProfile.OuterXml;
                // Only this exact DOCTYPE text is removed from the serialized XML before writing;
                // any other form stays in the file.
                str = str.Replace("<!DOCTYPE NXClientSettings>", "");

                File.WriteAllText(path, str);
                return path;
            }
            catch (Exception ex)
            {
                App.Diagnostics2.DebugLogger.LogException(ex);
                return String.Empty;
            }
        }

        /// <summary>
        /// Sets every "key" attribute on the matching nodes to the configured username. It walks
        /// the root's children, and for any child with an attribute whose value is "user" (ignoring
        /// case), it checks that child's children. Those carrying a name="add" attribute get the
        /// change. For example, &lt;group name="User"&gt;&lt;option name="Add"
        /// key="old"/&gt;&lt;/group&gt; ends with key set to the username.
        /// </summary>
        void ModifyXml(XmlDocument document, NoMachineConfiguration configuration)
        {
            // The root element is expected at ChildNodes[1], behind a leading declaration or
            // doctype. With fewer than two top-level nodes, the document is left unchanged.
            if (document.ChildNodes.Count < 2)
            {
                return;
            }

            XmlNode node = (XmlNode)document.ChildNodes[1];
            if (node.HasChildNodes == false)
            {
                return;
            }
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode node2 = node.ChildNodes[i];
                if (node2.Attributes != null)
                {
                    if (node2.Attributes.Count > 0)
                    {
                        for (int j = 0; j < node2.Attributes.Count; j++)
                        {
                            // Matches on any attribute's value, not only one called name. Several
                            // matching attributes on one node repeat the inner pass with the same
                            // result.
                            if (node2.Attributes[j].Value.ToLowerInvariant() == "user")
                            {
                                if (node2.HasChildNodes)
                                {
                                    for (int k = 0; k < node2.ChildNodes.Count; k++)
                                    {
                                        XmlNode node3 = node2.ChildNodes[k];
                                        if (node3.Attributes != null)
                                        {
                                            if (node3.Attributes.Count > 0)
                                            {
                                                if (node3.Attributes.Cast<XmlAttribute>().Any(attr => attr.Name.ToLowerInvariant() == "name" && attr.Value.ToLowerInvariant() == "add"))
                                                {
                                                    for (int l = 0; l < node3.Attributes.Count; l++)
                                                    {
                                                        XmlAttribute xmlAttribute = node3.Attributes[l];
                                                        if (xmlAttribute.Name.ToLowerInvariant() == "key")
                                                        {
                                                            xmlAttribute.Value = configuration.Username;
                                                        }
                                                    }

                                                } 
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

	}
}
