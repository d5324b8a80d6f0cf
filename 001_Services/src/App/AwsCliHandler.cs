using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of AWS CLI entries (no port): opens them with <c>aws --profile {UserName} --region {Host} configure list</c>.
	/// </summary>
	public sealed class AwsCliHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public AwsCliHandler()
			: base(ConnectionType.AwsCliSession, "AWS CLI", 0, "aws --profile {UserName} --region {Host} configure list")
		{
		}
	}
}
