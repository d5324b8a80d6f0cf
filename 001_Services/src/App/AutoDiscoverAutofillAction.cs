using System;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Batch action: reads the page of each web entry and records the ids of its logon form (form, user name
	/// and password fields, submit button).
	/// </summary>
	public sealed class AutoDiscoverAutofillAction : BatchActionBase
	{
		private static readonly Regex formPattern = new Regex("<form\\b([^>]*)>(.*?)</form>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex inputPattern = new Regex("<(input|button)\\b([^>]*)>", RegexOptions.IgnoreCase);
		private static readonly Regex attributePattern = new Regex("\\b(id|name|type)\\s*=\\s*[\"']?([^\"'\\s>]*)", RegexOptions.IgnoreCase);

		/// <summary>
		/// Makes the action.
		/// </summary>
		public AutoDiscoverAutofillAction()
		{
			SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionAutoDiscoverAutofillSmall);
			LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionAutoDiscoverAutofillLarge);
		}

		/// <inheritdoc/>
		public override BatchActionCategory Category
		{
			get { return BatchActionCategory.Edit; }
		}

		/// <inheritdoc/>
		public override string MenuKey
		{
			get { return LabelSource.mnuAutoDiscoverAutofill; }
		}

		/// <inheritdoc/>
		public override bool CanRun(Connection connection, BatchActionContext context)
		{
			return (connection.ConnectionType == ConnectionType.WebBrowser || connection.ConnectionType == ConnectionType.Web)
				&& !string.IsNullOrEmpty(connection.WebBrowserUrl);
		}

		/// <inheritdoc/>
		public override BatchActionResult ExecuteAction(Connection connection, BatchActionContext context)
		{
			BatchActionResult result = new BatchActionResult();
			result.ConnectionId = connection.ID;
			result.Status = BatchActionResultStatus.Error;

			string page;
			try
			{
				page = WebFormAutoFill.DownloadString(connection.WebBrowserUrl);
			}
			catch (Exception e)
			{
				result.Message = e.Message;
				return result;
			}

			foreach (Match form in formPattern.Matches(page ?? string.Empty))
			{
				string userName = null, password = null, submit = null;
				foreach (Match input in inputPattern.Matches(form.Groups[2].Value))
				{
					string id = null, type = input.Groups[1].Value.ToLowerInvariant() == "button" ? "submit" : "text";
					foreach (Match attribute in attributePattern.Matches(input.Groups[2].Value))
					{
						string key = attribute.Groups[1].Value.ToLowerInvariant();
						if (key == "type")
							type = attribute.Groups[2].Value.ToLowerInvariant();
						else if (id == null || key == "id")
							id = attribute.Groups[2].Value;
					}
					if (string.IsNullOrEmpty(id))
						continue;
					if (type == "password" && password == null)
						password = id;
					else if ((type == "text" || type == "email") && userName == null && password == null)
						userName = id;
					else if (type == "submit" && submit == null)
						submit = id;
				}
				if (password == null)
					continue;

				Match formId = attributePattern.Match(form.Groups[1].Value);
				connection.Web.FormId = formId.Success ? formId.Groups[2].Value : null;
				connection.Web.UserNameControlId = userName;
				connection.Web.PasswordControlId = password;
				connection.Web.SubmitControlId = submit;
				ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null);
				result.Status = BatchActionResultStatus.Success;
				return result;
			}

			result.Message = Messages.NoLogonFormFound;
			return result;
		}
	}
}
