/*
 * Exposes a retry decision for an exception by returning the HandleException verdict unchanged,
 * plus a display name taken from the string table.
 */
using System;

namespace App
{
	public sealed class ExceptionFilter : IExceptionFilter, IConnectionType
	{
		#region Methods / Public
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953654);
			}
		}
		public bool ShouldRetry(Exception exception)
		{
			return ExceptionHelper.HandleException(exception);
		}
		#endregion
	}
}
