using System;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace App
{
	/// <summary>
	/// The report of the entries of the current data source.
	/// </summary>
	public sealed class DefaultReport : IdentityInfo
	{
		private static readonly Guid id = new Guid("6c1f3a52-0d4e-4b8e-9a51-2f7d3c9e1a01");

		/// <summary>Gets the ID of the report.</summary>
		public override Guid ReportID
		{
			get { return id; }
		}

		/// <summary>Gets the name of the report.</summary>
		public override string Name
		{
			get { return "Entries"; }
		}
	}
}
