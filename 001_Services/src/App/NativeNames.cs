namespace App
{
	/// <summary>
	/// Parts of the links that open entries (<c>rdm://open?DataSource=...&amp;Session=...</c>): the schemes, the hosts
	/// naming the action and the query parameters. Parameter names are compared upper case.
	/// </summary>
	public static class NativeNames
	{
		/// <summary>
		/// The link scheme.
		/// </summary>
		public const string URLActionPrefix = "rdm://";

		/// <summary>
		/// The former link scheme, still accepted.
		/// </summary>
		public const string URLActionPrefixOld = "rdmurl://";

		/// <summary>
		/// What precedes the query of a link.
		/// </summary>
		public const string URLActionParamPrefix = "?";

		/// <summary>
		/// Host of a link that opens an entry.
		/// </summary>
		public const string URLConnection = "OPEN";

		/// <summary>
		/// Host of a link that finds an entry (quick open).
		/// </summary>
		public const string URLConnectionRecord = "FIND";

		/// <summary>
		/// Host of a link that gets an entry (download).
		/// </summary>
		public const string URLConnectionRecordShort = "GET";

		/// <summary>
		/// Start of a link that opens an entry, up to the data source id.
		/// </summary>
		public const string URLTemplatePrefix = URLActionPrefix + "open" + URLActionParamPrefix + "DataSource=";

		/// <summary>
		/// Start of a link to a template record, up to the data source id.
		/// </summary>
		public const string URLTemplateRecordPrefix = URLActionPrefix + "find" + URLActionParamPrefix + "DataSource=";

		/// <summary>
		/// Start of a link to an entry record, up to the data source id.
		/// </summary>
		public const string URLConnectionRecordPrefix = URLActionPrefix + "get" + URLActionParamPrefix + "DataSource=";

		/// <summary>
		/// Name of the entry parameter when a link is written.
		/// </summary>
		public const string URLConnectionPrefix = "Session";

		/// <summary>
		/// Entry id parameter.
		/// </summary>
		public const string URLConnectionParam = "SESSION";

		/// <summary>
		/// Data source id parameter.
		/// </summary>
		public const string URLDataSourceParam = "DATASOURCE";

		/// <summary>
		/// Department parameter.
		/// </summary>
		public const string URLDepartmentParam = "DEPARTMENT";

		/// <summary>
		/// Template id parameter.
		/// </summary>
		public const string URLTemplateParam = "TEMPLATE";

		/// <summary>
		/// Host name parameter.
		/// </summary>
		public const string URLHostNameParam = "HOST";

		/// <summary>
		/// Port parameter.
		/// </summary>
		public const string URLPortParam = "PORT";

		/// <summary>
		/// User name parameter.
		/// </summary>
		public const string URLUsernameParam = "USERNAME";

		/// <summary>
		/// Domain parameter.
		/// </summary>
		public const string URLDomainParam = "DOMAIN";

		/// <summary>
		/// Password parameter.
		/// </summary>
		public const string URLPasswordParam = "PASSWORD";

		/// <summary>
		/// Tab page parameter.
		/// </summary>
		public const string URLTabPageParam = "TABPAGE";

		/// <summary>
		/// Tab title parameter.
		/// </summary>
		public const string URLTabTitleParam = "TABTITLE";

		/// <summary>
		/// Parameter listing the ids of several tabs.
		/// </summary>
		public const string URLMultipleTabID = "TABIDS";

		/// <summary>
		/// Filter parameter.
		/// </summary>
		public const string URLFilter = "FILTER";
	}
}
