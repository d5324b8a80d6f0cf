using System;

namespace App
{
	/// <summary>
	/// Helpers for exceptions.
	/// </summary>
	public static class ExceptionTools
	{
		/// <summary>Whether the exception or one of its inner exceptions is of the given type.</summary>
		public static bool FindException(Exception ex, Type type)
		{
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (type.IsInstanceOfType(e))
					return true;
				AggregateException aggregate = e as AggregateException;
				if (aggregate != null)
				{
					foreach (Exception inner in aggregate.InnerExceptions)
					{
						if (FindException(inner, type))
							return true;
					}
				}
			}
			return false;
		}
	}
}
