/*
 * A sealed data source that adds nothing to its inherited behaviour except a public parameterless
 * constructor.
 */
namespace App
{
    public sealed class DefaultOnlineDriveConnectionDataSource : Daldevel.RemoteDesktopManager.Business.DataSources.DaldevelOnlineDriveConnectionDataSource
	{
	    public DefaultOnlineDriveConnectionDataSource()
	    {
	    }
    }
}
