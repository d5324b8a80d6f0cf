using System;

namespace App
{
	/// <summary>
	/// Decides what happens to an exception.
	/// </summary>
	public interface IExceptionFilter
	{
		/// <summary>Handles <paramref name="exception"/>; returns whether the work should be tried again.</summary>
		bool ShouldRetry(Exception exception);
	}
}
