/*
 * Keeps a process-wide list of data source objects and a list of session data source add-ons. The
 * static constructor fills the first list with a fixed set of built-in types, in a set order.
 * RegisterAddOn then appends the add-on and a matching AddOnConnectionDataSource that carries its
 * ID, so add-on entries come after the built-ins. Lookups scan these lists in order and return the
 * first match, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using RemoteDesktopManager.AddOn;

namespace App
{
    public static class DataSourceRegistry
    {
        /// <summary>
        /// Add-ons accepted by RegisterAddOn, kept in registration order; FindAddOn searches this
        /// list.
        /// </summary>
        private static readonly List<ISessionDataSourceAddOn> _sessionDataSourceAddOn = new List<ISessionDataSourceAddOn>();

        private static readonly List<DataSourceBase> _datasource = new List<DataSourceBase>();

        /// <summary>
        /// Runs once, before the class is first used; the order of these calls fixes the order of
        /// entries in DataSources.
        /// </summary>
        static DataSourceRegistry()
        {
            _datasource.Clear();
            AddDataSource(new SQLServerConnectionDataSource());
            AddDataSource(new SQLServerConnectionDataSource(true));
            AddDataSource(new SQLiteConnectionDataSource());
            AddDataSource(new XmlConnectionDataSource());
            AddDataSource(new S3ConnectionDataSource());
            AddDataSource(new RDMOConnectionDataSource());
            AddDataSource(new RDMSConnectionDataSource());
            AddDataSource(new AddOnConnectionDataSource());
            AddDataSource(new DropBoxConnectionDataSource());
            AddDataSource(new WebConnectionDataSource());
            AddDataSource(new FtpConnectionDataSource());
            AddDataSource(new MySQLConnectionDataSource());
            AddDataSource(new SFTPConnectionDataSource());
            AddDataSource(new MariaDBConnectionDataSource());
            AddDataSource(new DaldevelOnlineDriveConnectionDataSource());
            AddDataSource(new WebDavConnectionDataSource());
            AddDataSource(new GoogleDriveConnectionDataSource());
        }

        /// <summary>
        /// Each read copies the list into a new array, so changing the array does not change the
        /// registry, though the elements are the same objects.
        /// </summary>
        public static DataSourceBase[] DataSources
        {
            get { return _datasource.ToArray(); }
        }

        public static ISessionDataSourceAddOn FindAddOn(Guid id)
        {

            foreach (var tmp in _sessionDataSourceAddOn)
            {
                if(tmp.AddOnID == id) { return tmp; }
            }

            return null;
        }

        /// <summary>
        /// Matches the runtime type's simple Name exactly and case-sensitively, with no namespace.
        /// Both SQLServerConnectionDataSource entries, and every add-on entry, share one type, so a
        /// name gives one Type whichever instance matched.
        /// </summary>
        public static Type FindDataSourceType(string name)
        {
            foreach (var ds in DataSources)
            {
                var type = ds.GetType();
                if (type.Name == name)
                {
                    return type;
                }
            }

            return null;
        }


        /// <summary>
        /// Returns silently for null, an empty Guid ID or an empty Name. A null Name passes this
        /// check. Duplicate IDs are not checked: registering one ID twice adds two entries, and
        /// FindAddOn returns the first.
        /// </summary>
        public static void RegisterAddOn(ISessionDataSourceAddOn addOn, bool isAddOn)
        {
            if (addOn == null || addOn.AddOnID == Guid.Empty || addOn.Name == "")
            {
                return;
            }

            _sessionDataSourceAddOn.Add(addOn);
            AddDataSource(new AddOnConnectionDataSource() { AddOnID = addOn.AddOnID, IsAddOn = isAddOn });

        }

        public static void AddDataSource(DataSourceBase dataSource)
        {
            _datasource.Add(dataSource);
        }

        /// <summary>
        /// Only reruns InitializeDefaults on the given instance; it does not look the instance up
        /// in the registry.
        /// </summary>
        public static void ReloadDataSource(DataSourceBase dataSource)
        {
            dataSource.InitializeDefaults();
        }
    }
}
