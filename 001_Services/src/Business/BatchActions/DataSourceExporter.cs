/*
 * Wraps a list of data source definitions so that XmlSerializer can write it to XML and read it
 * back. Code uses DataSourceList, which the serializer ignores. The serializer goes through
 * DataSources instead: its getter copies the list into an array, and its setter replaces the
 * list's contents with the array it receives.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Services.XmlSerializers")]
    public class DataSourceExporter
    {
        /// <summary>
        /// Backing list shared by both properties; it is readonly, so its contents change but the
        /// instance itself is never replaced.
        /// </summary>
        private readonly App.ItemList<App.DataSourceBase> dataSourceList = new App.ItemList<App.DataSourceBase>();

        /// <summary>
        /// Constructor
        /// </summary>
        public DataSourceExporter()
        {
        }


        /// <summary>
        /// Gets the data source list.
        /// </summary>
        /// <value>The data sources.</value>
        [XmlIgnore]
        public App.ItemList<App.DataSourceBase> DataSourceList
        {
            get
            {
                return this.dataSourceList;
            }
        }


        /// <summary>
        /// Gets or sets the data sources.
        /// </summary>
        /// <value>The data sources.</value>
        [XmlArrayItem(typeof(MySQLConnectionDataSource))]
        [XmlArrayItem(typeof(RDMOConnectionDataSource))]
        [XmlArrayItem(typeof(SQLServerConnectionDataSource))]
        [XmlArrayItem(typeof(XmlConnectionDataSource))]
        [XmlArrayItem(typeof(SQLiteConnectionDataSource))]
        [XmlArrayItem(typeof(SFTPConnectionDataSource))]
        [XmlArrayItem(typeof(WebDavConnectionDataSource))]
        [XmlArrayItem(typeof(AddOnConnectionDataSource))]
        [XmlArrayItem(typeof(DaldevelOnlineDriveConnectionDataSource))]
        [XmlArrayItem(typeof(DropBoxConnectionDataSource))]
        [XmlArrayItem(typeof(S3ConnectionDataSource))]
        [XmlArrayItem(typeof(RDMSConnectionDataSource))]
        [XmlArrayItem(typeof(GoogleDriveConnectionDataSource))]
        [XmlArrayItem(typeof(FtpConnectionDataSource))]
        [XmlArrayItem(typeof(WebConnectionDataSource))]
        public App.DataSourceBase[] DataSources
        {
            // Each concrete data source type that may appear in the array must be listed in the
            // XmlArrayItem attributes above, because XmlSerializer cannot handle an unlisted
            // subclass in this array.
            get
            {
                // Builds a new array on every call, so changing the returned array does not change
                // the list.
                return new List<App.DataSourceBase>(this.DataSourceList).ToArray();
            }
            set
            {
                // Clearing first means that assigning an array replaces the existing entries
                // rather than appending to them; the array must be non-null, or the foreach
                // throws.
                this.dataSourceList.Clear();
                foreach (App.DataSourceBase dataSource in value)
                {
                    this.dataSourceList.Add(dataSource);
                }
            }
        }
    }
}
