using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Amazon S3 entries (port 443): opens them with <c>url https://s3.console.aws.amazon.com/s3/buckets/{Host}</c>.
	/// </summary>
	public sealed class AmazonS3Handler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public AmazonS3Handler()
			: base(ConnectionType.AmazonS3Session, "Amazon S3", 443, "url https://s3.console.aws.amazon.com/s3/buckets/{Host}")
		{
		}
	}
}
