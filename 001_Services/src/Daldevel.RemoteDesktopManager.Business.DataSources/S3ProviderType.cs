namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// Service behind an S3 data source.
	/// </summary>
	public enum S3ProviderType
	{
		AmazonS3 = 0,
		S3Compliant,
		GoogleCS,
		MinIO
	}
}
