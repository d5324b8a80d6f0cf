using System;
using System.Windows.Forms;

namespace App
{
	/// <summary>
	/// What the user chose in the template dialog.
	/// </summary>
	public class TemplateSelectionResult
	{
		/// <summary>
		/// Initializes a choice.
		/// </summary>
		public TemplateSelectionResult(DialogResult result, Guid[] templateIds)
		{
			Result = result;
			TemplateIds = templateIds ?? new Guid[0];
		}

		/// <summary>Gets how the dialog was closed.</summary>
		public DialogResult Result { get; private set; }

		/// <summary>Gets the chosen templates.</summary>
		public Guid[] TemplateIds { get; private set; }

		/// <summary>Gets the identifier of the first chosen template (null when none).</summary>
		public string TemplateId
		{
			get { return TemplateIds.Length == 0 ? null : TemplateIds[0].ToString(); }
		}
	}
}
