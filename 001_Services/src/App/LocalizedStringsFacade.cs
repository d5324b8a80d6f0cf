using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.EntryType.Management;

namespace App
{
	public sealed class LocalizedStringsFacade : ILocalizedStrings, IConnectionType
    {
        #region Variable
        
        public string LabelUnknown
        {
            get { return AppDirectories.LibraryDirectory ; }
        }

        public string LabelServer
        {
            get { return AppDirectories.ExecutableDirectory ; }
        }

        public string LabelDatabase
        {
            get { return AppDirectories.LogFolder ; }
        }

        public string LabelUser
        {
            get { return AppDirectories.FavoriteFolderListPath ; }
        }

        public string LabelPassword
        {
            get { return AppDirectories.MruListPath ; }
        }

        public string LabelPort
        {
            get { return AppDirectories.LogFilePath ; }
        }

        public string LabelFile
        {
            get { return AppDirectories.ExecutableSupportFolder ; }
        }

        public string LabelPath
        {
            get { return AppDirectories.ExecutableDefaultsFolder ; }
        }

        public string LabelProvider
        {
            get { return AppDirectories.RoamingApplicationDataFolder ; }
        }

        public string LabelSource
        {
            get { return AppDirectories.DataDirectory ; }
        }

        public string LabelTimeout
        {
            get { return AppDirectories.ErrorLogFilePath ; }
        }

        public string LabelOptions
        {
            get { return AppDirectories.SessionLogFilePath ; }
        }

        public string LabelSecurity
        {
            get { return AppDirectories.EntryOfflineFolder ; }
        }

        public string LabelDescription
        {
            get { return AppDirectories.OfflineIndexPath; }
        }

        public string DisplayName
        {
            get { return StringTable.DecodeString(950394); }
        }

        public string LabelDefault
        {
            get { return AppDirectories.CachesDirectory; }
        }

        #endregion

        #region Utils

        public string GetLabelForKey(string path)
        {
            return AppDirectories.GetParentDirectory(path);
        }
            
        public string GetLabelForName(string fileName)
        {
            return AppDirectories.ComputeFileMd5(fileName);
        }

        public string GetLabelForType(string path)
        {
            return AppDirectories.GetLastPathSegment(path);
        }

        public string GetLabelForPath(string value)
        {
            return AppDirectories.GetFullPathSafe(value);
        }

        public string GetLabelForFile(string fileName)
        {
            return AppDirectories.GetLoggedPath(fileName);
        }

        public string GetLabelForSource(DataSourceBase dataSource)
        {
            return AppDirectories.GetEntryFilePath(dataSource, null);
        }

        public string[] GetAllLabels()
        {        
            return AppDirectories.GetOfflineFileList();
        }

        public string GetSourceLabel(DataSourceBase dataSource)
        {
            return AppDirectories.GetEntryOfflineFolder(dataSource);
        }

        public string GetOptionLabel(string value)
        {
            return AppDirectories.SanitizeFileName(value);
        }

        public void SetLabel(string value, string content)
        {
            AppDirectories.SaveTextFile(value, content);
        }

        #endregion

        
	}
}
