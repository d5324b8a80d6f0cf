/*
 * Wraps a session data source supplied by an add-on so it can be used wherever a DataSourceBase is
 * expected. The add-on is looked up by AddOnID on first use. Its ISessionDataSource is then
 * created from this source's ID and the Properties string, and both are cached. Connections pass
 * to and from the add-on as serialized strings: reads deserialize them, saves serialize them and
 * key them by connection ID. If no add-on is found, reads return empty results, writes return
 * false or null, and placeholder images are shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using App;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.TransferData;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class AddOnConnectionDataSource : DataSourceBase
    {
        /// <summary>
        /// Cached result of the registry lookup. While no registered add-on matches AddOnID it
        /// stays null, so every access of AddOn repeats the lookup.
        /// </summary>
        private ISessionDataSourceAddOn addOn;
        private string properties;
        /// <summary>
        /// Cached instance built from the current properties string. The Properties setter clears
        /// it so it can be rebuilt.
        /// </summary>
        private ISessionDataSource sessionDataSource;

        public AddOnConnectionDataSource()
        {
            // IsAddOn is excluded from XML serialization, so this constructor is what sets it on
            // deserialized instances as well.
            this.IsAddOn = true;
        }

        [XmlIgnore]
        public bool IsAddOn { get; set; }

        public Guid AddOnID { get; set; }

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.AddOn;

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.AddOn;

        public override DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.AddOn;

        public override DataSourceType DataSourceType => DataSourceType.AddOn;

        public override bool IsReadOnly
        {
            get
            {
                // If no add-on can be resolved, the source reports itself as writable; otherwise
                // the add-on's data source decides.
                if (this.DataSource == null)
                {
                    return false;
                }

                return this.DataSource.IsReadOnly;
            }
            set
            {
                base.IsReadOnly = value;
            }
        }

        public override bool IsUpgradeRequired => false;

        /// <summary>
        /// Knowing the datasource properties. Only one addon can support and parse this.
        /// </summary>
        public string Properties
        {
            get
            {
                return this.properties;
            }
            set
            {
                // Clearing the cached instance makes the next DataSource access call
                // CreateDataSource again with the new properties string.
                this.sessionDataSource = null;
                this.properties = value;
            }
        }

        public override string SubTypeValue
        {
            get
            {
                // The add-on Guid in its default hyphenated text form.
                return this.AddOnID.ToString();
            }
        }

        public override string TypeName
        {
            get
            {
                // "{AddOn}" is a placeholder name used when no registered add-on matches AddOnID.
                return this.AddOn == null ? "{AddOn}" : AddOn.Name;
            }
        }


        [XmlIgnore]
        public override int DatabaseVersion
        {
            get
            {
                // Always reports version 0, and the setter discards any value.
                return 0;
            }
            // ReSharper disable ValueParameterNotUsed
            set
            // ReSharper restore ValueParameterNotUsed
            {
                // Ignore
            }
        }

        /// <summary>
        /// Gets the addon handling this datasource.
        /// </summary>
        private ISessionDataSourceAddOn AddOn
        {
            get
            {
                if (this.addOn == null)
                {
                    // The result is stored only when it is non-null.
                    this.addOn = DataSourceRegistry.FindAddOn(this.AddOnID);
                }

                return this.addOn;
            }
        }

        /// <summary>
        /// Gets the <see cref="ISessionDataSource"/> instance.
        /// </summary>
        private ISessionDataSource DataSource
        {
            get
            {
                if (this.AddOn == null)
                {
                    return null;
                }

                if (this.sessionDataSource == null)
                {
                    // Created at most once for each properties value, using this data source's ID
                    // and the stored properties string.
                    this.sessionDataSource = this.AddOn.CreateDataSource(this.ID, this.properties);
                }

                return this.sessionDataSource;
            }
        }

        public override void CopyTo(DataSourceBase datasourceBase)
        {
            base.CopyTo(datasourceBase);
            // Only add-on fields are copied, and only when the target is the same type. Assigning
            // through the Properties setter also clears the target's cached session data source.
            var datasource = datasourceBase as AddOnConnectionDataSource;
            if (datasource == null)
            {
                return;
            }

            datasource.Properties = this.Properties;
            datasource.AddOnID = this.AddOnID;
        }

        /// <summary>
        /// Deletes a connection from the datasource.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public override bool DeleteConnection(Connection connection)
        {
            if (this.DataSource == null || connection == null)
            {
                // Fails when there is no add-on data source or no connection to delete.
                return false;
            }

            return this.DataSource.DeleteConnection(connection.ID);
        }

        /// <summary>
        /// Gets all connections configured in the Datasource.
        /// </summary>
        /// <returns>
        /// Array of all connections configured in the Datasource.
        /// </returns>
        /// <collision>
        /// You can't call this method if a connection is in batch mode.
        /// </collision>
        public override Connection[] GetConnections()
        {
            if (this.DataSource == null)
            {
                // With no add-on data source, an empty array is returned instead of null.
                return new Connection[0];
            }

            string[] con = this.DataSource.GetConnections();

            var connections =
                 new List<Connection>();
            foreach (string c in con)
            {
                // Each string from the add-on is deserialized into a Connection. Entries that do
                // not yield a Connection are dropped, so the result can be shorter than the
                // add-on's list.
                var co = ObjectSerializer.Deserialize(c, typeof(Connection), false, null) as Connection;
                if (co != null)
                {
                    connections.Add(co);
                }
            }

            return connections.ToArray();
        }

        /// <summary>
        /// Saves a connection in the datasource.
        /// </summary>
        /// <param name="connection">The connection to save.</param>
        /// <collision>
        /// You can't call this method if a connection is in batch mode.
        /// </collision>
        public override bool? SaveConnection(Connection connection)
        {
            if (connection == null || this.DataSource == null)
            {
                // Null means nothing was saved. Otherwise the add-on's own result is returned.
                return null;
            }

            // The add-on stores the serialized connection text, keyed by the connection's ID.
            string content = ObjectSerializer.Serialize(connection);

            return this.DataSource.SaveConnection(connection.ID, content);
        }

        /// <summary>
        /// Without an add-on, the generic unknown-connection icons are shown.
        /// </summary>
        public override ImageResource ImageLarge => this.AddOn == null ? DataSourceImages.IconUnknownConnection256 : this.AddOn.LargeImage;

        public override ImageResource ImageSmall => this.AddOn == null ? DataSourceImages.IconUnknownConnection16 : this.AddOn.SmallImage;
    }
}
