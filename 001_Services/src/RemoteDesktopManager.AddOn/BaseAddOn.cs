using System;
using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Base of the session and VPN add-ons: the defaults every add-on shares. The parameters are the add-on's
	/// own XML; a subclass reads and writes them.
	/// </summary>
	public abstract class BaseAddOn : IParameterizedAddOn
	{
		#region Properties

		/// <summary>Gets the unique identifier of the add-on.</summary>
		public abstract Guid AddOnID { get; }

		/// <summary>Gets the display name of the add-on.</summary>
		public abstract string Name { get; }

		/// <summary>Gets the description of the add-on.</summary>
		public virtual string AddOnDescription
		{
			get { return string.Empty; }
		}

		/// <summary>Gets the version of the add-on.</summary>
		public virtual string AddOnVersion
		{
			get { return GetType().Assembly.GetName().Version.ToString(); }
		}

		/// <summary>Gets the large image of the add-on.</summary>
		public virtual ImageResource LargeImage
		{
			get { return null; }
		}

		/// <summary>Gets the small image of the add-on.</summary>
		public virtual ImageResource SmallImage
		{
			get { return null; }
		}

		/// <summary>Gets whether the add-on uses credentials.</summary>
		public virtual bool SupportCredentials
		{
			get { return false; }
		}

		#endregion

		#region Methods

		/// <summary>Reads the host from the parameters.</summary>
		public virtual string GetHost(string parameters)
		{
			return string.Empty;
		}

		/// <summary>Reads the user name from the parameters.</summary>
		public virtual string GetUserName(string parameters)
		{
			return string.Empty;
		}

		/// <summary>Reads the domain from the parameters.</summary>
		public virtual string GetDomain(string parameters)
		{
			return string.Empty;
		}

		/// <summary>Reads the password from the parameters.</summary>
		public virtual string GetPassword(string parameters)
		{
			return string.Empty;
		}

		/// <summary>Writes the host into the parameters and returns them.</summary>
		public virtual string SetHost(string parameters, string host)
		{
			return parameters;
		}

		/// <summary>Writes the user name into the parameters and returns them.</summary>
		public virtual string SetUserName(string parameters, string userName)
		{
			return parameters;
		}

		/// <summary>Writes the domain into the parameters and returns them.</summary>
		public virtual string SetDomain(string parameters, string domain)
		{
			return parameters;
		}

		/// <summary>Writes the password into the parameters and returns them.</summary>
		public virtual string SetPassword(string parameters, string password)
		{
			return parameters;
		}

		#endregion
	}
}
