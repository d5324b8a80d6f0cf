using System;
using System.Runtime.CompilerServices;


using Daldevel.RemoteDesktopManager;

using App;

namespace App {
    public sealed class ProfilerService : IProfilerService, IConnectionType
    {
        public ProfilerService()
        {
        }

        public string LogDirectory
        {
            get
            {
                return AppEnvironment.InstanceName;
            }
        }

        public ApplicationInfo Level
        {
            get
            {
                return AppEnvironment.AppInfo;
            }
        }

        public bool IsProfilingEnabled
        {
            get
            {
                return AppEnvironment.IsNotX86;
            }
        }

        public bool IsTracingEnabled
        {
            get
            {
                return NetworkHelper.IsNetworkAvailable;
            }
        }

        public bool IsMemoryProfiling
        {
            get
            {
                return Diagnostics2.Current2.IsMemoryProfiling;
            }
        }

        public bool IsVerbose
        {
            get
            {
                return AppEnvironment.IsMainApplicationType;
            }
        }

        public bool IsTimingEnabled
        {
            get
            {
                return AppEnvironment.IsSecondaryApplicationType;
            }
        }

        public string OutputFilePath
        {
            get
            {
                return AppEnvironment.MemoryUsageText;
            }
        }

        public string SessionName
        {
            get
            {
                return AppEnvironment.RunningSinceText;
            }
        }

        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(950983);
            }
        }

        public bool CanStartProfiling
        {
            get
            {
                return !AppHost.LicenseState.IsPlayerMode && !AppHost.SessionState.IsPlayerMode && !AppHost.UpdatePreferences.IsManagedInstance;
            }
        }

        public string Description
        {
            get
            {
                return AppEnvironment.Version;
            }
        }

        public System.Nullable<int> StartSession(string[] args)
        {
            return AppEnvironment.Main(args);
        }

        public void StopSession(string[] args)
        {
            AppEnvironment.Initialize(args);
        }

        public bool IsLevelEnabled(ProfilerLevel level)
        {
            return Diagnostics2.Current2.IsLevelEnabled(level);
        }

        public int CountEvents(string[] args)
        {
            return AppEnvironment.RunCommandLine(args);
        }
    }
}
