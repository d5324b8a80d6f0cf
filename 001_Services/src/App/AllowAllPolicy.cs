using App;
using System.Data.Common;
using System.Web.Services;
using MySql.Data.MySqlClient;
namespace App
{
	/// <summary>
	/// Both overridden flags return true unconditionally, with no checks.
	/// </summary>
	public sealed class AllowAllPolicy : SqlAttachmentStore
	{
		public AllowAllPolicy()
		{
		}

		public override bool IsEnabled
		{
			get
			{
				return true;
			}
		}

		public override bool IsAllowed
		{
			get
			{
				return true;
			}
		}
	}
}
