using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Batch action: web entries find their logon form by themselves at opening (the form and control ids
	/// set by hand are cleared).
	/// </summary>
	public sealed class AutomaticAutofillAction : BatchActionBase
	{
		/// <summary>
		/// Makes the action.
		/// </summary>
		public AutomaticAutofillAction()
		{
			SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionAutomaticAutofillSmall);
			LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionAutomaticAutofillLarge);
		}

		/// <inheritdoc/>
		public override BatchActionCategory Category
		{
			get { return BatchActionCategory.Edit; }
		}

		/// <inheritdoc/>
		public override string MenuKey
		{
			get { return LabelSource.mnuAutomaticAutofill; }
		}

		/// <inheritdoc/>
		public override bool CanRun(Connection connection, BatchActionContext context)
		{
			return connection.ConnectionType == ConnectionType.WebBrowser || connection.ConnectionType == ConnectionType.Web;
		}

		/// <inheritdoc/>
		public override BatchActionResult ExecuteAction(Connection connection, BatchActionContext context)
		{
			BatchActionResult result = new BatchActionResult();
			result.ConnectionId = connection.ID;

			connection.Web.FormId = null;
			connection.Web.UserNameControlId = null;
			connection.Web.PasswordControlId = null;
			connection.Web.DomainControlId = null;
			connection.Web.SubmitControlId = null;
			ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null);

			result.Status = BatchActionResultStatus.Success;
			return result;
		}
	}
}
