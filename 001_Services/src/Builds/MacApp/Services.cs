/*
 * Finds where configured applications live on disk, checks whether they are installed, and writes
 * user-chosen installation and override paths into the current options. It also caches and looks
 * up certificates, and resolves private keys that connections share. Applications are found by
 * name in a list flattened from AppEnvironment.MenuEntries. Their paths come from a matching
 * CustomInstallationPath entry, or from an option property named by OptionPropertyName, with the
 * first existing default directory as fallback. Saving changes OptionManager.CurrentOption in
 * memory, and only SaveOverridePath calls OptionManager.SaveOptions, so SaveApplicationPath writes
 * the installation path first and saves both changes at the end.
 */
using AppKit;
using Daldevel.Crypto;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App {
    public static class ExecutableLocator {
        public static string PrimaryExecutableName = null;
        public static string SecondaryExecutableName = null;
        public static string TertiaryExecutableName = null;
        public static string ProgramFilesFolder = null;
        public static string LocalAppDataFolder = null;
        public static string RegistryKeyPath = null;
        public static string ConfigFileName = null;
        public static string DefaultInstallFolder = null;
        public static string BinaryFolder = null;

        /// <summary>
        /// Builds a new array on every read by flattening each group's Applications in menu order,
        /// so each FindApplication call rebuilds it.
        /// </summary>
        public static ApplicationDefinition[] AllApplications {
            get {
                List<ApplicationDefinition> l = new List<ApplicationDefinition>();

                foreach (ApplicationGroup group in AppEnvironment.MenuEntries) {
                    foreach (ApplicationDefinition application in group.Applications) {
                        l.Add(application);
                    }
                }

                return l.ToArray();
            }
        }

        /// <summary>
        /// Passes a null executable name, so when no check file resolves and no override is set,
        /// the result is false.
        /// </summary>
        public static bool IsApplicationInstalled(string path, ApplicationDefinition application) {
            return IsApplicationInstalled(path, application, null);
        }

        public static bool IsApplicationAvailable(string name) {
            return IsApplicationAvailable(name, true);
        }

        /// <summary>
        /// Tries each configured installation path in order and returns true at the first hit. A
        /// non-empty entry must be an existing directory that passes IsApplicationInstalled. An
        /// unknown name gives false.
        /// </summary>
        public static bool IsApplicationAvailable(string name, bool includeDefaults) {
            ApplicationDefinition application = FindApplication(name);

            if (application == null)
                return false;

            foreach (string installationPath in application.InstallationPaths) {
                // NullToEmpty guards null entries before normalizing. Trimming illegal characters
                // can reduce an entry to empty, which sends it to the default-path scan below.
                string path = FileUtils.TrimIllegalPathChars(PathNormalizer.Normalize(StringUtils.NullToEmpty(installationPath)));

                if (!string.IsNullOrEmpty(path)) {
                    if (Directory.Exists(path)) {
                        if (IsApplicationInstalled(path, application))
                            return true;
                    }
                }

                // Defaults are scanned only for entries that are empty after normalizing. A
                // non-empty path that fails the checks does not fall back to defaults.
                if (string.IsNullOrEmpty(path)) {
                    if (application.DefaultPaths != null) {
                        foreach (string defaultPath in application.DefaultPaths) {
                            string normalizedPath = FileUtils.TrimIllegalPathChars(PathNormalizer.Normalize(defaultPath));

                            if (Directory.Exists(normalizedPath)) {
                                if (IsApplicationInstalled(normalizedPath, application))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Linear, case-sensitive match on Name. The first match wins if names repeat, and null is
        /// returned when none matches.
        /// </summary>
        public static ApplicationDefinition FindApplication(string name) {
            foreach (var application in AllApplications) {
                if (application.Name == name)
                    return application;
            }
            return null;
        }

        /// <summary>
        /// Returns the Path of the first override entry with this name, or null.
        /// IsApplicationInstalled combines that value with an install folder.
        /// </summary>
        public static string GetOverridePath(string applicationName) {
            foreach (CustomInstallationPath installationPath in OptionManager.CurrentOption.ExecutableOverrideArray) {
                if (installationPath.Name == applicationName)
                    return installationPath.Path;
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown name, or when requireSinglePath is set and several paths
        /// exist. It returns an empty string when no path exists, and otherwise the first path. For
        /// example, "a;b" gives null with requireSinglePath true and "a" with it false.
        /// </summary>
        public static string ResolveExecutablePath(string name, bool expandPaths, bool useDefaultPaths, bool requireSinglePath) {
            ApplicationDefinition application = FindApplication(name);

            if (application == null)
                return null;

            string[] paths = GetExecutablePaths(application, expandPaths, useDefaultPaths);

            if (paths.Length == 0)
                return string.Empty;

            if (paths.Length == 1 || requireSinglePath == false) {
                return paths[0];
            }

            return null;
        }

        public static string[] GetExecutablePaths(string name, bool expandPaths, bool useDefaultPaths) {
            ApplicationDefinition application = FindApplication(name);

            if (application == null)
                return null;

            return GetExecutablePaths(application, expandPaths, useDefaultPaths);
        }

        /// <summary>
        /// When OptionPropertyName is null, the path comes from the first CustomInstallationPath
        /// with the same name; otherwise it comes from that option property, read by reflection. A
        /// non-empty value is split on ';'. An empty or missing value falls back to the first
        /// existing default directory when useDefaultPaths is set, and otherwise gives a single
        /// empty string.
        /// </summary>
        public static string[] GetExecutablePaths(ApplicationDefinition application, bool expandPaths, bool useDefaultPaths) {
            if (application == null)
                return null;

            if (application.OptionPropertyName == null) {
                foreach (CustomInstallationPath installationPath in OptionManager.CurrentOption.CustomInstallationPathArray) {
                    if (installationPath.Name != application.Name)
                        continue;

                    if (string.IsNullOrEmpty(installationPath.Path)) {
                        if (useDefaultPaths) {
                            if (application.DefaultPaths != null) {
                                // Default directories are tested as stored here. The
                                // reflected-property branch below normalizes them first.
                                string defaultPath = application.DefaultPaths.FirstOrDefault(Directory.Exists);

                                if (!string.IsNullOrEmpty(defaultPath))
                                    return new string[] { defaultPath };
                            }
                        }

                        return new string[] { string.Empty };
                    }

                    // A matching entry ends the search, so later entries with the same name are
                    // ignored.
                    return SplitPaths(installationPath.Path, expandPaths);
                }

                if (useDefaultPaths) {
                    if (application.DefaultPaths != null) {
                        string defaultPath = application.DefaultPaths.FirstOrDefault(Directory.Exists);

                        if (!string.IsNullOrEmpty(defaultPath))
                            return new string[] { defaultPath };
                    }
                }

                return new string[] { string.Empty };
            }

            // The cast with as yields null for a property value that is not a string, so it is
            // handled like an empty value.
            string value = ReflectionUtils.GetPropertyValue(OptionManager.CurrentOption, application.OptionPropertyName) as string;

            if (string.IsNullOrEmpty(value)) {
                if (useDefaultPaths) {
                    if (application.DefaultPaths != null) {
                        // Each default is normalized before Directory.Exists, so the normalized
                        // form is what gets returned.
                        string defaultPath = application.DefaultPaths.Select(PathNormalizer.Normalize).FirstOrDefault(Directory.Exists);

                        if (!string.IsNullOrEmpty(defaultPath))
                            return new string[] { defaultPath };
                    }
                }

                return new string[] { string.Empty };
            }

            return SplitPaths(value, expandPaths);
        }

        /// <summary>
        /// Builds one built-in application definition. Its session file path joins the application
        /// bundle path, a support folder under the ProgramFiles special folder, and a JSON file
        /// name. The arguments are positional, so their meaning comes from the
        /// ApplicationDefinition constructor.
        /// </summary>
        public static IEnumerable<ApplicationDefinition> CreateDefaultApplications() {
            List<ApplicationDefinition> applications = new List<ApplicationDefinition>();

            string localStorePath = FileUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Library / Application Support / Skype / com.skype.skypeforparallels / Local Store");

            applications.Add(new ApplicationDefinition(
             string.Empty,
             "/Applications/Skype.app",
             ConnectionType.PluginWithWrapper,
             "skyperdp",
             FileUtils.Combine(PathJoiner.Join("/Applications/Skype.app", localStorePath), "plugin-session.json"),
             "svcRequest",
             ApplicationLabels.SkypeInstallationPathLabel,
             string.Empty,
             "skype-for-parallels",
             ImageLoader.LoadImage(ImageKey.SkypeSmall),
             ImageLoader.LoadImage(ImageKey.SkypeLarge),
             false,
             false,
             false,
             null)
            );

            return applications;
        }

        /// <summary>
        /// A null application writes nothing. SaveInstallationPath changes only in-memory options,
        /// and SaveOverridePath ends with OptionManager.SaveOptions(false), so calling them in this
        /// order persists both changes in one save.
        /// </summary>
        public static void SaveApplicationPath(ApplicationDefinition application, string value, string overridePath) {
            if (application == null)
                return;

            SaveInstallationPath(application, value);

            SaveOverridePath(application, overridePath);
        }

        /// <summary>
        /// Splits on ';' and keeps empty segments, so "a;;b" gives three entries with an empty
        /// middle, and null gives one empty string. With expandPaths, each non-empty segment is
        /// normalized, trimmed and made absolute. A segment that trims to empty becomes an empty
        /// string rather than being dropped, so positions match the input.
        /// </summary>
        public static string[] SplitPaths(string value, bool expandPaths) {
            string[] paths = StringUtils.NullToEmpty(value).Split(new char[] { ';' });

            if (expandPaths) {
                for (int i = 0; i < paths.Length; i++) {
                    if (!string.IsNullOrEmpty(paths[i])) {
                        string path = FileUtils.TrimIllegalPathChars(PathNormalizer.Normalize(paths[i]));

                        if (string.IsNullOrEmpty(path))
                            paths[i] = string.Empty;
                        else {
                            paths[i] = GetFullPathSafe(path);
                        }
                    }
                }
            }

            return paths;
        }

        /// <summary>
        /// If either part is empty, the other is returned unchanged. With an empty folder, the
        /// later File.Exists check resolves the file name against the current directory.
        /// </summary>
        private static string CombinePath(string path, string fileName) {
            if (string.IsNullOrEmpty(path))
                return fileName;

            if (string.IsNullOrEmpty(fileName))
                return path;

            return FileUtils.Combine(path, fileName);
        }

        /// <summary>
        /// Path.GetFullPath throws on invalid or unsupported paths. Returning the input instead
        /// lets SplitPaths go on with the other segments.
        /// </summary>
        private static string GetFullPathSafe(string value) {
            try {
                return Path.GetFullPath(value);
            }
            catch {
                return value;
            }
        }

        /// <summary>
        /// An empty value removes the first override with this name. Otherwise the first matching
        /// entry gets the new path, or a new entry is appended. The loop reads
        /// ExecutableOverrideArray but removes from ExecutableOverrideList at the same index, so it
        /// relies on both keeping the same order. Options are saved in every case, even when
        /// nothing matched.
        /// </summary>
        private static void SaveOverridePath(ApplicationDefinition application, string value) {
            if (application == null)
                return;

            if (string.IsNullOrEmpty(value)) {
                for (int i = 0; i < OptionManager.CurrentOption.ExecutableOverrideArray.Length; i++) {
                    if (OptionManager.CurrentOption.ExecutableOverrideArray[i].Name == application.Name) {
                        OptionManager.CurrentOption.ExecutableOverrideList.RemoveAt(i);
                        break;
                    }
                }
            }
            else {
                CustomInstallationPath installationPath = null;

                foreach (CustomInstallationPath existingPath in OptionManager.CurrentOption.ExecutableOverrideArray) {
                    if (existingPath.Name == application.Name) {
                        installationPath = existingPath;
                        break;
                    }
                }

                if (installationPath == null) {
                    installationPath = new CustomInstallationPath();
                    installationPath.Name = application.Name;
                    OptionManager.CurrentOption.ExecutableOverrideList.Add(installationPath);
                }

                installationPath.Path = value;
            }

            OptionManager.SaveOptions(false);
        }

        /// <summary>
        /// Does not persist anything; the caller must save afterwards. A custom-list entry is
        /// updated in place at its first match, or appended if there is none. An empty value is
        /// stored as is, and GetExecutablePaths later reads it as a signal to use the defaults.
        /// </summary>
        private static void SaveInstallationPath(ApplicationDefinition application, string value) {
            if (application == null)
                return;

            if (application.OptionPropertyName == null) {
                foreach (CustomInstallationPath installationPath in OptionManager.CurrentOption.CustomInstallationPathArray) {
                    if (installationPath.Name != application.Name)
                        continue;

                    installationPath.Path = value;
                    return;
                }

                OptionManager.CurrentOption.CustomInstallationPathList.Add(new CustomInstallationPath { Name = application.Name, Path = value });
            }
            else {
                ReflectionUtils.SetPropertyValue(OptionManager.CurrentOption, application.OptionPropertyName, value);
            }
        }

        /// <summary>
        /// Checks in order. No check file names gives true whatever the path is. Any check name the
        /// workspace resolves to an application gives true. A set override gives the result of
        /// File.Exists on folder plus override. Otherwise an explicit executable name gives
        /// File.Exists on folder plus that name. Anything else gives false.
        /// </summary>
        public static bool IsApplicationInstalled(string path, ApplicationDefinition application, string executableName) {
            path = PathNormalizer.Normalize(path);

            if (ArrayUtils.IsNullOrEmpty(application.CheckFileNames))
                return true;

            foreach (string checkFileName in application.CheckFileNames) {
                // FullPathForApplication looks the name up system-wide, so this test does not
                // depend on the path argument.
                if (!string.IsNullOrEmpty(NSWorkspace.SharedWorkspace.FullPathForApplication(checkFileName)))
                    return true;
            }

            string value = GetOverridePath(application.Name);

            if (!string.IsNullOrEmpty(value)) {
                return System.IO.File.Exists(CombinePath(path, value));
            }

            if (!string.IsNullOrEmpty(executableName)) {
                return System.IO.File.Exists(CombinePath(path, executableName));
            }

            return false;
        }
    }

    public static class CertificateHelper {
        /// <summary>
        /// Keyed by thumbprint only, not by store, so a certificate found in one store is returned
        /// for later lookups in any store. Misses are not cached, and absent certificates query the
        /// store every time.
        /// </summary>
        private static readonly Hashtable certificateCache = new Hashtable();

        public static X509Certificate2 FindCertificate(string thumbprint, StoreName storeName, StoreLocation storeLocation) {
            // Holding the lock over the store query serializes all lookups, so two threads cannot
            // both miss and both fill the same key.
            lock (certificateCache) {
                if (certificateCache.ContainsKey(thumbprint)) {
                    return certificateCache[thumbprint] as X509Certificate2;
                }

                X509Store store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadOnly);
                // With validOnly false, expired or untrusted certificates match too. Only the
                // first match is cached and returned.
                X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                store.Close();

                if (certificates.Count > 0) {
                    certificateCache[thumbprint] = certificates[0];

                    return certificates[0];
                }

                return null;
            }
        }

        public static X509Certificate2 CreateSelfSignedCertificate(SelfSignedCertProperties properties) {
            // The using block disposes the context once creation returns.
            using (CryptContext context = new CryptContext()) {
                context.Open();

                return context.CreateSelfSignedCertificate(properties);
            }
        }

        /// <summary>
        /// Searches only the current user's personal store, and returns false when the certificate
        /// is absent.
        /// </summary>
        public static bool HasCertificateWithPrivateKey(string thumbprint) {
            if (string.IsNullOrEmpty(thumbprint) || string.IsNullOrEmpty(thumbprint))
                return false;

            X509Certificate2 certificate = FindCertificate(thumbprint, StoreName.My, StoreLocation.CurrentUser);

            if (certificate != null)
                return certificate.HasPrivateKey;

            return false;
        }

        public static bool CertificateExists(string thumbprint, StoreName storeName, StoreLocation storeLocation) {
            if (string.IsNullOrEmpty(thumbprint) || string.IsNullOrEmpty(thumbprint))
                return false;

            return FindCertificate(thumbprint, storeName, storeLocation) != null;
        }

        /// <summary>
        /// Maps the enum to a bit count, for example ck2048 to 2048. Any value not listed falls to
        /// the default of 4096.
        /// </summary>
        public static int GetKeySizeBits(CertificateKeySize value) {
            switch (value) {
                case CertificateKeySize.ck384:
                    return 384;

                case CertificateKeySize.ck512:
                    return 512;

                case CertificateKeySize.ck1024:
                    return 1024;

                case CertificateKeySize.ck2048:
                    return 2048;

                case CertificateKeySize.ck8192:
                    return 8192;

                case CertificateKeySize.ck16384:
                    return 16384;

                default:
                    return 4096;
            }
        }

        /// <summary>
        /// Does nothing for a null certificate or an empty file name. An empty password is turned
        /// into null before the PKCS#12 export. File.Create replaces an existing file.
        /// </summary>
        public static void ExportCertificate(X509Certificate2 certificate, string fileName, string password) {
            if (string.IsNullOrEmpty(fileName) || certificate == null)
                return;

            if (password == string.Empty)
                password = null;

            using (Stream stream = System.IO.File.Create(fileName)) {
                byte[] bytes = certificate.Export(X509ContentType.Pkcs12, password);

                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            }
        }

        /// <summary>
        /// Validates by constructing an X500DistinguishedName. On a parse error it shows the
        /// exception message in an error dialog and returns false, so calling it can touch the UI.
        /// </summary>
        public static bool IsValidDistinguishedName(string distinguishedName) {
            try {
                X500DistinguishedName name = new X500DistinguishedName(distinguishedName);

                return true;
            }
            catch (Exception ex) {
                Diagnostics2.Dialogs.ShowError(ex.Message);
            }

            return false;
        }
    }

    public static class ConnectionPrivateKeyHelper {
        /// <summary>
        /// Resolves the key through any chain of referenced connections and stores it on this
        /// connection, then clears the reference. Resolving must come first, because FindPrivateKey
        /// follows the ID that is cleared afterwards. Connections without a reference are left
        /// unchanged.
        /// </summary>
        public static void MigratePrivateKey(Connection connection) {
            if (connection == null)
                return;

            if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
                return;

            DataPrivateKey privateKey = FindPrivateKey(connection);

            ConnectionHandlerRegistry.SetPrivateKey(connection, privateKey);

            connection.PrivateKeyConnectionID = string.Empty;
        }

        /// <summary>
        /// Recursive: follows PrivateKeyConnectionID hop by hop until it reaches a connection
        /// without one, then reads that connection's own key. For example, A referencing B, where B
        /// has no reference, returns B's key. A referenced ID that FindConnection cannot resolve
        /// ends in null at the next call.
        /// </summary>
        public static DataPrivateKey FindPrivateKey(Connection connection) {
            if (connection == null)
                return null;

            if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
                return ConnectionHandlerRegistry.GetPrivateKey(connection, false);

            return FindPrivateKey(ConnectionService2.FindConnection(connection.PrivateKeyConnectionID));
        }

        /// <summary>
        /// Same resolution as the single-argument overload, except that the given ID is used for
        /// the first hop instead of the connection's own reference.
        /// </summary>
        public static DataPrivateKey FindPrivateKey(Connection connection, string privateKeyConnectionId) {
            if (connection == null)
                return null;

            if (string.IsNullOrEmpty(privateKeyConnectionId))
                return ConnectionHandlerRegistry.GetPrivateKey(connection, false);

            return FindPrivateKey(ConnectionService2.FindConnection(privateKeyConnectionId));
        }

        /// <summary>
        /// True when the connection's handler declares private-key support. Otherwise only Credssp
        /// connections whose credential type is PrivateKey qualify, and every other type gives
        /// false.
        /// </summary>
        public static bool SupportsPrivateKey(Connection connection) {
            if (connection == null)
                return false;

            if (ConnectionHandlerRegistry.FindHandler(connection).SupportPrivateKey)
                return true;

            switch (connection.ConnectionType) {
                case ConnectionType.Credssp:
                    return connection.Credentials.CredentialType == CredentialResolverConnectionType.PrivateKey;

                default:
                    return false;
            }
        }
    }
}
