namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;

	/// <summary>
	/// Result of a call to the server: its outcome and the error message when it failed.
	/// </summary>
	[Serializable]
	public class BaseResultEntity
	{
		/// <summary>Gets or sets the outcome.</summary>
		public SaveResult Result { get; set; }

		/// <summary>Gets or sets the error message.</summary>
		public string ErrorMessage { get; set; }

		/// <summary>Gets or sets whether the item the call was about exists (null when the call does not tell).</summary>
		public bool? Exists { get; set; }

		/// <summary>
		/// Gives the error message of a result (an empty string when it has none).
		/// </summary>
		/// <param name="result">The result.</param>
		public static explicit operator string(BaseResultEntity result)
		{
			return result == null ? string.Empty : result.ErrorMessage ?? string.Empty;
		}
	}
}
