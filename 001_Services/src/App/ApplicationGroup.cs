using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Base of every entry-type handler and descriptor (sessions, data entries, credentials, groups, documents,
	/// contacts, tools, VPNs): the kind value and sub type it serves, its display name, images and the
	/// programs it needs.
	/// </summary>
	public abstract class ApplicationGroup : ConnectionNode, ISubTypedDocumentHandler
	{
		#region Fields

		private static readonly ConditionalWeakTable<ConnectionFilter, ApplicationGroup> filters = new ConditionalWeakTable<ConnectionFilter, ApplicationGroup>();

		private string name;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a handler for a kind value, a sub type and a display name.
		/// </summary>
		protected ApplicationGroup(object kind, string subType, string name)
		{
			Kind = kind;
			SubTypeValue = subType ?? string.Empty;
			this.name = name ?? string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>Gets the programs the type needs (none for built-in types).</summary>
		public virtual ApplicationDefinition[] Applications
		{
			get { return new ApplicationDefinition[0]; }
		}

		/// <summary>Gets the sub types the type covers.</summary>
		public virtual string[] ConnectionSubTypes
		{
			get { return string.IsNullOrEmpty(SubTypeValue) ? new string[0] : new[] { SubTypeValue }; }
		}

		/// <summary>Gets whether the type can be used.</summary>
		public virtual bool IsEnabled
		{
			get { return true; }
		}

		/// <summary>Gets the key of the type, used by templates and restrictions.</summary>
		public virtual string TypeID
		{
			get { return string.IsNullOrEmpty(SubTypeValue) ? Convert.ToString(Kind) : Convert.ToString(Kind) + SubTypeValue; }
		}

		/// <summary>Gets the display name of the type.</summary>
		public virtual string Name
		{
			get { return name; }
		}

		/// <summary>Gets or sets whether the handler was brought by an add-on.</summary>
		public bool IsAddOn { get; set; }

		/// <summary>Gets the kind value (an enum member) the handler serves.</summary>
		internal object Kind { get; private set; }

		/// <summary>Gets the sub type the handler serves.</summary>
		internal string SubTypeValue { get; private set; }

		/// <summary>Gets the image key of the large image.</summary>
		protected virtual ImageKey LargeImageKey
		{
			get { return ImageKey.DashboardSessionLarge; }
		}

		/// <summary>Gets the image key of the small image.</summary>
		protected virtual ImageKey SmallImageKey
		{
			get { return ImageKey.DashboardSessionSmall; }
		}

		string ISubTypedDocumentHandler.ConnectionSubType
		{
			get { return SubTypeValue; }
		}

		string ISubTypedDocumentHandler.SubConnectionTypeName
		{
			get { return SubTypeValue; }
		}

		string ISubTypedDocumentHandler.SubType
		{
			get { return SubTypeValue; }
		}

		string ISubTypedDocumentHandler.VaultType
		{
			get { return SubTypeValue; }
		}

		#endregion

		#region Methods

		/// <summary>Gets the large image of the type (the sub type may be null).</summary>
		public virtual ImageResource GetImage(string subType)
		{
			return ImageLoader.LoadImage(LargeImageKey);
		}

		/// <summary>Gets the small image of the type (the sub type may be null).</summary>
		public virtual ImageResource GetSmallIcon(string subType)
		{
			return ImageLoader.LoadImage(SmallImageKey);
		}

		/// <summary>Gets whether the handler serves a kind value and sub type.</summary>
		internal bool Serves(object kind, string subType)
		{
			if (!Equals(Kind, kind))
			{
				return false;
			}
			return string.Equals(SubTypeValue, subType ?? string.Empty, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Gets whether the handler serves a kind value and sub type (the sub type compared case-insensitively).</summary>
		public bool IsOfType(object kind, string subType)
		{
			return Serves(kind, subType);
		}

		/// <summary>Reloads the texts after the language has changed.</summary>
		public virtual void RefreshControlsFromLanguage()
		{
		}

		/// <summary>Gets the name of the type of an entry.</summary>
		public virtual string TypeName(Connection connection)
		{
			return Name;
		}

		/// <summary>Gets the handler a filter was made from.</summary>
		internal static ApplicationGroup FromFilter(ConnectionFilter filter)
		{
			ApplicationGroup group;
			if (filter != null && filters.TryGetValue(filter, out group))
			{
				return group;
			}
			return null;
		}

		/// <summary>
		/// Gives the filter that stands for the handler in the add/edit rules.
		/// </summary>
		public static implicit operator ConnectionFilter(ApplicationGroup group)
		{
			if (group == null)
			{
				return null;
			}
			ConnectionFilter filter = new ConnectionFilter();
			filters.Add(filter, group);
			return filter;
		}

		/// <summary>Returns the display name.</summary>
		public override string ToString()
		{
			return Name;
		}

		#endregion
	}
}
