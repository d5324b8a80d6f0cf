using System;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace App
{
	/// <summary>
	/// The report of the entries with their state.
	/// </summary>
	public sealed class DetailReport : IdentityInfo
	{
		private static readonly Guid id = new Guid("6c1f3a52-0d4e-4b8e-9a51-2f7d3c9e1a03");

		/// <summary>Gets the ID of the report.</summary>
		public override Guid ReportID
		{
			get { return id; }
		}

		/// <summary>Gets the name of the report.</summary>
		public override string Name
		{
			get { return "Details"; }
		}

		/// <summary>Shows the state of each entry.</summary>
		protected override bool ShowState
		{
			get { return true; }
		}
	}
}
