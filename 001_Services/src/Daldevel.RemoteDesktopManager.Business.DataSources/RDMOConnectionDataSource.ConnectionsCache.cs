using System.Xml.Serialization;
using App;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public partial class RDMOConnectionDataSource
	{
		/// <summary>
		/// The entries kept in the offline cache, read when no connection cache id is known yet (null when
		/// there is no offline cache).
		/// </summary>
		[XmlIgnore]
		public ConnectionsCacheInfo ConnectionsCache { get; set; }
	}
}
