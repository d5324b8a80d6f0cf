using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// The built-in web session add-on: opens its address with the desktop's browser.
	/// </summary>
	public class WebSessionAddOn : BaseSessionAddOn4
	{
		/// <summary>The identifier of the add-on.</summary>
		public static readonly Guid WebSessionAddOnID = new Guid("C4E8A2F6-1B3D-4F5A-9E7C-8D0B2A4C6E99");

		/// <summary>Gets the identifier of the add-on.</summary>
		public override Guid AddOnID
		{
			get { return WebSessionAddOnID; }
		}

		/// <summary>Gets the name of the add-on.</summary>
		public override string Name
		{
			get { return "Web Session"; }
		}

		/// <summary>Gets the description of the add-on.</summary>
		public override string AddOnDescription
		{
			get { return "Opens a web address with the desktop's browser."; }
		}

		/// <summary>Gets whether an entry is a web session.</summary>
		public static bool IsWebSessionConnection(Connection connection)
		{
			if (connection == null || connection.ConnectionType != ConnectionType.Addon)
			{
				return false;
			}
			Guid id;
			return Guid.TryParse(connection.ConnectionSubType, out id) && id == WebSessionAddOnID;
		}

		/// <summary>Opens the session's address with the desktop's browser.</summary>
		public override Process ConnectExternal(string parameters)
		{
			return ClientLauncher.OpenUrl(TextConfiguration.FromXml(parameters).Url);
		}

		/// <summary>Reads the address from the parameters.</summary>
		public override string GetHost(string parameters)
		{
			return TextConfiguration.FromXml(parameters).Url;
		}

		/// <summary>Writes the address into the parameters.</summary>
		public override string SetHost(string parameters, string host)
		{
			TextConfiguration configuration = TextConfiguration.FromXml(parameters);
			configuration.Url = host;
			return configuration.ToXml();
		}
	}
}
