using System;
using System.Data;

namespace App
{
	/// <summary>
	/// Delegates kept to avoid creating them on each call.
	/// </summary>
	public static class DelegateCache
	{
		/// <summary>The cached delegates.</summary>
		public static class Instance
		{
			/// <summary>Appends a command parameter (name = value) to the text of a command.</summary>
			public static readonly Func<string, IDataParameter, string> FormatParameter = (text, parameter) =>
				text + Environment.NewLine + parameter.ParameterName + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : Convert.ToString(parameter.Value));
		}
	}
}
