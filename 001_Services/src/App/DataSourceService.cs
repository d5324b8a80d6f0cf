/*
 * Exposes the data sources held by DataSourceRegistry as a service object; DataSources reads the
 * registry's array on each access, and DisplayName comes from StringTable by numeric key.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data.Extensions;
using Daldevel.Cloud.Log;
using Daldevel.Cloud.Util;
using Daldevel.RemoteDesktopManager;
using Newtonsoft.Json.Linq;
namespace App { 
public sealed class DataSourceService : IDataSourceService, IConnectionType
{
  public DataSourceBase[] DataSources => DataSourceRegistry.DataSources;

  public string DisplayName
  {
    get
    {
      return StringTable.DecodeString(950527);
    }
  }
}
}
