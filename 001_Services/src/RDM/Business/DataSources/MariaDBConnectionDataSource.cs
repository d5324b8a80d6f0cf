/*
 * Defines a MariaDB variant of the MySQL connection data source. It inherits all connection and
 * query behavior from its base and overrides only how it is identified and shown: its
 * DataSourceType value, its type name and its large, small and dashboard images.
 */
using System.Xml.Serialization;
using App;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// XmlSerializerAssembly tells XmlSerializer to load a pregenerated serializer assembly instead
    /// of building one at run time.
    /// </summary>
    [Serializable, XmlSerializerAssembly("Services.XmlSerializers")]
    public class MariaDBConnectionDataSource : MySQLConnectionDataSource
    {
        public MariaDBConnectionDataSource() { }
        
        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.MariaDBConnection; }
        }
        
        public override string TypeName
        {
            get { return StringTable.DecodeString(113372); }
        }
        
        public override ImageResource DashboardImageLarge
        {
            get { return DataSourceImages.MariaDBMySQLSkinBlackLogo; }
        }
        
        public override ImageResource ImageLarge
        {
            get { return DataSourceImages.MariaDBLarge; }
        }
        
        public override ImageResource ImageSmall
        {
            get { return DataSourceImages.MariaDBSmall; }
        }
    }
}
