/*
 * Defines data-source node types that take their database and host values from a typed parent, a
 * data reader that also owns the command it came from, and the static application environment for
 * a macOS host. Main runs first and sets InDesign to false. It sets the working directory and
 * either returns an exit code from RunCommandLine or null so that startup goes on. Initialize then
 * starts tracing, the proxy and a scheduled refresh. CleanupOnExit and RestartApplication handle
 * shutdown. PowerShellHost holds a flag that Main and Initialize read to skip the single-instance
 * check and the proxy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Daldevel.Utils;
using RDM = Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class ConnectionGroupNode : SqlConnectionHandbookPageStore
    {
    }

    /// <summary>
    /// Pairs a reader with the command that produced it, so that one disposal releases both. Every
    /// IDataReader member other than Dispose forwards to the wrapped reader unchanged.
    /// </summary>
    public sealed class CommandBoundDataReader : IDataReader
    {
        private readonly IDbCommand command;
        private readonly IDataReader reader;

        public CommandBoundDataReader(IDbCommand command, IDataReader reader)
        {
            // Both arguments are required, because Dispose later calls into each without a null
            // check.
            if (command == null)
                throw new ArgumentNullException(StringTable.DecodeString(877043));
            if (reader == null)
                throw new ArgumentNullException(StringTable.DecodeString(877058));

            this.command = command;
            this.reader = reader;
        }

        public int Depth => reader.Depth;
        public int FieldCount => reader.FieldCount;
        public bool IsClosed => reader.IsClosed;
        public int RecordsAffected => reader.RecordsAffected;

        public object this[int i] => reader[i];
        public object this[string name] => reader[name];

        /// <summary>
        /// Closes only the reader; the command stays alive until Dispose is called.
        /// </summary>
        public void Close()
        {
            reader.Close();
        }

        /// <summary>
        /// Disposes the reader before the command, so the command is not released while its reader
        /// is still open.
        /// </summary>
        public void Dispose()
        {
            reader.Dispose();
            command.Dispose();
        }

        public bool GetBoolean(int i)
        {
            return reader.GetBoolean(i);
        }

        public byte GetByte(int i)
        {
            return reader.GetByte(i);
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        public char GetChar(int i)
        {
            return reader.GetChar(i);
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return reader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        public IDataReader GetData(int i)
        {
            return reader.GetData(i);
        }

        public string GetDataTypeName(int i)
        {
            return reader.GetDataTypeName(i);
        }

        public DateTime GetDateTime(int i)
        {
            return reader.GetDateTime(i);
        }

        public decimal GetDecimal(int i)
        {
            return reader.GetDecimal(i);
        }

        public double GetDouble(int i)
        {
            return reader.GetDouble(i);
        }

        public Type GetFieldType(int i)
        {
            return reader.GetFieldType(i);
        }

        public float GetFloat(int i)
        {
            return reader.GetFloat(i);
        }

        public Guid GetGuid(int i)
        {
            return reader.GetGuid(i);
        }

        public short GetInt16(int i)
        {
            return reader.GetInt16(i);
        }

        public int GetInt32(int i)
        {
            return reader.GetInt32(i);
        }

        public long GetInt64(int i)
        {
            return reader.GetInt64(i);
        }

        public string GetName(int i)
        {
            return reader.GetName(i);
        }

        public int GetOrdinal(string name)
        {
            return reader.GetOrdinal(name);
        }

        public DataTable GetSchemaTable()
        {
            return reader.GetSchemaTable();
        }

        public string GetString(int i)
        {
            return reader.GetString(i);
        }

        public object GetValue(int i)
        {
            return reader.GetValue(i);
        }

        public int GetValues(object[] values)
        {
            return reader.GetValues(values);
        }

        public bool IsDBNull(int i)
        {
            return reader.IsDBNull(i);
        }

        public bool NextResult()
        {
            return reader.NextResult();
        }

        public bool Read()
        {
            return reader.Read();
        }
    }

    public sealed class DataSourceFolderNode : NodeBase
    {
        public DataSourceFolderNode()
        {
        }
    }

    public sealed class PlaceholderNode : SqlTodoRepository
    {
    }

    /// <summary>
    /// Reads the database and server from the parent when it is a SQL Server connection source;
    /// otherwise the base values are kept.
    /// </summary>
    public sealed class SqlServerDataSourceNode : DataSourceInfoSection
    {
        protected override string Database
        {
            get
            {
                // Any other parent type, or no parent, falls back to the base property.
                if (!(Parent is RDM.DataSources.SQLServerConnectionDataSource))
                    return base.Database;
                // Uses the resolved value rather than a raw setting, so the shown name is the one
                // that is actually connected to.
                return (Parent as RDM.DataSources.SQLServerConnectionDataSource).ResolvedDatabase;
            }
        }
        protected override string Host
        {
            get
            {
                if (!(Parent is RDM.DataSources.SQLServerConnectionDataSource))
                    return base.Host;
                return (Parent as RDM.DataSources.SQLServerConnectionDataSource).ResolvedServer;
            }
        }
    }

    public sealed class SecureGroupNode : SqlConnectionHandbookPageStore
    {
    }

    public sealed class LinkedPlaceholderNode : SqlTodoRepository
    {
    }

    /// <summary>
    /// Works like the SQL Server node for database and host, and also replaces the schema and host
    /// captions with MySQL-specific labels.
    /// </summary>
    public sealed class MySqlDataSourceNode : DataSourceInfoSection
    {
        protected override string Database
        {
            get
            {
                if (!(Parent is RDM.DataSources.MySQLConnectionDataSource))
                    return base.Database;
                return (Parent as RDM.DataSources.MySQLConnectionDataSource).Database;
            }
        }
        protected override string SchemaLabel
        {
            get { return LabelSource.lblSchema; }
        }
        protected override string Host
        {
            get
            {
                if (!(Parent is RDM.DataSources.MySQLConnectionDataSource))
                    return base.Host;
                return (Parent as RDM.DataSources.MySQLConnectionDataSource).Host;
            }
        }
        protected override string HostLabel
        {
            get { return LabelSource.lblHost; }
        }
    }

    /// <summary>
    /// Always reports itself as portable and local, whatever the base class would return.
    /// </summary>
    public sealed class PortableDataSourceNode : SqlConnectionStateStore
    {
        public override bool IsPortable
        {
            get { return true; }
        }
        public override bool IsLocal
        {
            get { return true; }
        }
    }

    public sealed class EmptyFolderNode : SqlTodoRepository
    {
    }

    /// <summary>
    /// Turns off password saving and sharing for this source, and writes a details table for
    /// SQLite-backed data sources.
    /// </summary>
    public sealed class SqliteDataSourceNode : DataSourceInfoSection
    {
        protected override bool SupportsPasswordSaving => false;
        protected override bool SupportsSharing => false;
        protected override void AppendOfflineDetails(StringBuilder builder, Daldevel.RemoteDesktopManager.OfflineMode offlineMode, string caption, string description)
        {
            // If the parent is not a SQLite source, nothing is appended to the builder.
            if (!(Parent is RDM.DataSources.SQLiteConnectionDataSource dataSource))
                return;

            // The size text starts with a prefix and the version; the file size is appended only
            // when it could be read. For example, a readable file gets the formatted size added,
            // while a result of -1 leaves just the version part.
            string size = StringTable.DecodeString(863711) + Version;
            string path = dataSource.DatabasePathExpanded;
            long fileSize = FileUtils.GetFileSize(path);
            if (fileSize != -1)
                size += StringTable.DecodeString(851456) + DateFormats.FormatFileSize(fileSize);

            ConfigExporter.AppendTitle(builder, LabelSource.mnuMyDataSourceInfo, StringTable.DecodeString(863583));
            ConfigExporter.AppendHeader(builder, null, StringTable.DecodeString(863606), StringTable.DecodeString(863625), null);
            // The database row shows the file name, the size/version text and the full expanded
            // path.
            ConfigExporter.AppendRow(builder, LabelSource.lblDatabase, Path.GetFileName(path), size, path, null);
            // The type comes from DataSourceManager.CurrentDataSource, not from the parent checked
            // above.
            ConfigExporter.AppendRow(builder, LabelSource.gbDataSourceType, Localization.LocalizeEnum<Daldevel.RemoteDesktopManager.DataSourceType>(DataSourceManager.CurrentDataSource.DataSourceType), null, null, null);
            ConfigExporter.AppendRow(builder, LabelSource.lblRequiresPassword, dataSource.RequiresPassword, null);
            // Shows true for any backup type other than NoBackup.
            ConfigExporter.AppendRow(builder, LabelSource.lblBackupConfigured, DataSourceManager.CurrentDataSource.BackupConnectionType != RDM.RemoteDataSourceDatabaseGenericCfg.BackupTypes.NoBackup, null);
            ConfigExporter.AppendFooter(builder);
        }
    }

    public static partial class AppEnvironment
    {
        /// <summary>
        /// Set once in the static constructor, so it records the time the class was first used, not
        /// necessarily when the process started.
        /// </summary>
        private static readonly DateTime startTime;
        private static bool inDesign;
        private static int initialHttpBrowserLinkerPort;
        private static bool initialSupportsAutomaticGraphicsSwitching;
        private static bool isClosing;

        /// <summary>
        /// InDesign starts as true and stays true until Main sets it to false, so code that runs
        /// without Main sees design mode.
        /// </summary>
        static AppEnvironment()
        {
            startTime = DateTime.Now;
            InDesign = true;
        }

        public static string InstanceName => AppInfo.Title;
        /// <summary>
        /// Builds a new array on each call, with connection handlers first, then tools, then
        /// credentials.
        /// </summary>
        public static ApplicationGroup[] MenuEntries
        {
            get
            {
                List<ApplicationGroup> entries = new List<ApplicationGroup>();
                entries.AddRange(ConnectionHandlerRegistry.Handlers);
                entries.AddRange(ToolRegistry.AllTools);
                entries.AddRange(CredentialHelper.AllCredentials);
                return entries.ToArray();
            }
        }
        public static ApplicationBase AppInfo
        {
            get { return AutoUpdater.Instance.Application; }
        }
        public static bool InDesign
        {
            get { return inDesign; }
            internal set { inDesign = value; }
        }
        public static int InitialHttpBrowserLinkerPort
        {
            get { return initialHttpBrowserLinkerPort; }
            set { initialHttpBrowserLinkerPort = value; }
        }
        public static bool InitialSupportsAutomaticGraphicsSwitching
        {
            get { return initialSupportsAutomaticGraphicsSwitching; }
            set { initialSupportsAutomaticGraphicsSwitching = value; }
        }
        public static bool IsX86 => SystemUtils.RunningInX86;
        public static bool IsNotX86 => !SystemUtils.RunningInX86;
        public static bool IsSpecialApplicationType
        {
            get { return AppInfo.Type == Daldevel.RemoteDesktopManager.ApplicationType.Daldevel_Server; }
        }
        public static bool IsClosing
        {
            get { return isClosing; }
            set { isClosing = value; }
        }
        /// <summary>
        /// Unix and MacOSX count as Unix-like, and so does the raw platform value 128; every other
        /// platform returns false.
        /// </summary>
        public static bool IsUnixPlatform
        {
            get
            {
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                    case (PlatformID)128:
                        return true;

                    default:
                        return false;
                }
            }
        }
        public static bool IsMainApplicationType
        {
            get { return AppInfo.Type == Daldevel.RemoteDesktopManager.ApplicationType.Community; }
        }
        public static bool IsSecondaryApplicationType
        {
            get { return AppInfo.Type == Daldevel.RemoteDesktopManager.ApplicationType.Enterprise; }
        }
        public static string MemoryUsageText
        {
            get { return string.Format(LabelSource.lblMemoryUsageValue, PathJoiner.MemoryUsageInMegabytes, LabelSource.lblMB); }
        }
        /// <summary>
        /// Uses local time on both sides. For example, a start at 10:00 read at 11:30 passes a 1:30
        /// duration to FormatDuration.
        /// </summary>
        public static string RunningSinceText
        {
            get { return string.Format(LabelSource.lblRunningSinceValue, DateFormats.FormatDuration(DateTime.Now - StartTime)); }
        }
        public static DateTime StartTime
        {
            get { return startTime; }
        }
        public static string Version => App.AppInfo.BundleVersion;
        /// <summary>
        /// Passes a one-entry dictionary whose value is true to the ApplicationServices function
        /// and returns its answer on whether the process is trusted for accessibility.
        /// </summary>
        public static bool CheckAccessibilityTrusted()
        {
            return AXIsProcessTrustedWithOptions(Foundation.NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), Foundation.NSObject.FromObject(StringTable.DecodeString(877071))).Handle);
        }
        [System.Runtime.InteropServices.DllImport("/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices", EntryPoint = "AXIsProcessTrustedWithOptions")]
        private static extern bool AXIsProcessTrustedWithOptions(IntPtr options);

        /// <summary>
        /// Clears the caches directory, passing one path inside it in the last list argument. It
        /// then stops the proxy and runs pending backups before logging off every logged-in data
        /// source.
        /// </summary>
        public static void CleanupOnExit()
        {
            string cachesDirectory = AppDirectories.CachesDirectory;
            bool deleted = FileUtils.DeleteDirectory(cachesDirectory, true, true, true, false, new string[] { }, new string[] { }, new string[] { Path.Combine(cachesDirectory, StringTable.DecodeString(877124)) });

            RemoteDesktopManagerProxy.Stop();
            BackupService.ProcessPendingBackups();

            try
            {
                // Only sources that are logged in are logged off. An exception ends the loop, so
                // any sources after the failing one are not logged off.
                foreach (DataSourceBase dataSource in ConnectionService2.DataSources)
                {
                    if (dataSource.IsLogged)
                        dataSource.Logoff(true);
                }
            }
            catch (Exception ex)
            {
                // The error is logged only on a development computer; elsewhere it is ignored and
                // cleanup returns normally.
                if (App.AppInfo.IsDevelopmentComputer)
                    Diagnostics2.Dialogs.LogError(ex.ToString(), false);
            }
        }
        /// <summary>
        /// Prefers the folder that contains the executable-defaults path and falls back to the
        /// executable's own folder when that is null or empty.
        /// </summary>
        public static void SetWorkingDirectory()
        {
            string directory = Path.GetDirectoryName(AppDirectories.ExecutableDefaultsFolder);
            if (string.IsNullOrEmpty(directory))
                directory = Path.GetDirectoryName(App.AppInfo.ExecutablePath);

            Directory.SetCurrentDirectory(StringUtils.NullToEmpty(directory));
        }
        public static void ReleaseResources()
        {
            AutoUpdater.Release();
        }
        /// <summary>
        /// Returns null to tell the caller to go on with normal startup, or an exit code when the
        /// command-line path is taken. The single-instance check runs only when the options file
        /// does not mark a development computer, no arguments were given and the process is not
        /// hosted by PowerShell.
        /// </summary>
        public static int? Main(string[] args)
        {
            InDesign = false;

            SetWorkingDirectory();
            Localization.Initialize();

            if (!OptionManager.IsDevelopmentComputerInOptionsFile)
            {
                SingleInstanceGuard.OneInstance = true;
                SingleInstanceGuard.InstanceName = InstanceName;

                if (ArrayUtils.IsNullOrEmpty(args))
                {
                    if (!PowerShellHost.IsPowerShell)
                    {
                        // When EnsureSingleInstance returns false, RunCommandLine is called and
                        // its result becomes the exit code, so ApplyRuntimeSettings is skipped.
                        if (!SingleInstanceGuard.EnsureSingleInstance(true))
                            return RunCommandLine(args);
                    }
                }
            }
            // Reached only when startup goes on, whether or not the single-instance check ran.
            OptionManager.ApplyRuntimeSettings();
            return null;
        }
        /// <summary>
        /// Expects to run after Main. It starts startup handling, tracing and dialogs in that
        /// order, and starts the proxy only outside PowerShell.
        /// </summary>
        public static void Initialize(string[] args)
        {
            StartupManager.Initialize();
            Diagnostics2.Tracing.Start();
            Diagnostics2.Dialogs.Initialize();
            if (!PowerShellHost.IsPowerShell)
                RemoteDesktopManagerProxy.Start();
            // Registers CheckOutPolicy.RefreshStates under the CheckOutPolicy name, using the
            // auto-refresh interval from the current options.
            Scheduler.Schedule(nameof(CheckOutPolicy), OptionManager.CurrentOption.AutoRefreshStateInterval, 30, new Action(CheckOutPolicy.RefreshStates), true);
        }
        /// <summary>
        /// Logs a notification that depends on whether arguments were given, logs each argument
        /// with its index at verbose level and hands the array to CommandLineProcessor. It returns
        /// 0 on success and -1 when any exception is thrown, after logging that exception.
        /// </summary>
        public static int RunCommandLine(string[] args)
        {
            try
            {
                if (ArrayUtils.IsNullOrEmpty(args))
                    Logger.HandleError(StringTable.DecodeString(877179), Daldevel.RemoteDesktopManager.DebugLevel.Notification, false);
                else
                    Logger.HandleError(StringTable.DecodeString(877224), Daldevel.RemoteDesktopManager.DebugLevel.Notification, false);

                for (int i = 0; i < args.Length; i++)
                    Logger.HandleError(string.Format(StringTable.DecodeString(877319), i, args[i]), Daldevel.RemoteDesktopManager.DebugLevel.Verbose, false);

                CommandLineProcessor.Process(args);

                Logger.HandleError(StringTable.DecodeString(877386), Daldevel.RemoteDesktopManager.DebugLevel.Verbose, false);
                return 0;
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return -1;
            }
        }
        /// <summary>
        /// Starts a helper from the bundle's private frameworks folder with the bundle path as its
        /// argument, then terminates the app.
        /// </summary>
        public static void RestartApplication()
        {
            string path = Path.Combine(Foundation.NSBundle.MainBundle.PrivateFrameworksPath, StringTable.DecodeString(877475));
            string bundlePath = Foundation.NSBundle.MainBundle.BundlePath;

            Foundation.NSTask task = new Foundation.NSTask();
            task.LaunchPath = path;
            task.Arguments = new string[] { bundlePath };
            // Gives the helper its own input pipe instead of the parent's standard input.
            task.StandardInput = Foundation.NSPipe.Create();
            task.Launch();

            // Terminate runs last because no code after it is expected to run; the helper has to
            // be launched before this call.
            AppKit.NSApplication.SharedApplication.Terminate(AppKit.NSApplication.SharedApplication);
        }
    }

    /// <summary>
    /// Holds a process-wide flag set by the host. When it is true, Main skips the single-instance
    /// check and Initialize does not start the proxy.
    /// </summary>
    public static class PowerShellHost
    {
        private static bool isPowerShell;

        public static bool IsPowerShell
        {
            get { return isPowerShell; }
            set { isPowerShell = value; }
        }

        /// <summary>
        /// Always throws PlatformNotSupportedException and never returns.
        /// </summary>
        public static void ThrowNotSupported()
        {
            throw new PlatformNotSupportedException();
        }
    }
}
