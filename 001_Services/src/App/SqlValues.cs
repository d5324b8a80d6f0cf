using System;

namespace App
{
	/// <summary>
	/// Turns values into SQL parameter values: null becomes <see cref="DBNull.Value"/>, texts are cut
	/// to the size of their column.
	/// </summary>
	public static class SqlValues
	{
		/// <summary>
		/// <paramref name="value"/> as a parameter value.
		/// </summary>
		public static object ToDbValue(object value)
		{
			if (value == null)
			{
				return DBNull.Value;
			}
			var text = value as string;
			if (text != null && text.Length == 0)
			{
				return DBNull.Value;
			}
			return value;
		}

		/// <summary>
		/// <paramref name="value"/> as a parameter value, a text cut to <paramref name="maxLength"/> characters (0: no limit).
		/// </summary>
		public static object ToDbValue(object value, int maxLength)
		{
			if (value == null)
			{
				return DBNull.Value;
			}
			var text = value as string;
			if (text == null)
			{
				return value;
			}
			return Cut(text, maxLength);
		}

		/// <summary>
		/// Same as <see cref="ToDbValue(object, int)"/>, empty texts kept.
		/// </summary>
		public static object LeftMax(object value, int maxLength)
		{
			if (value == null)
			{
				return DBNull.Value;
			}
			var text = value as string;
			return text == null ? value : Cut(text, maxLength);
		}

		/// <summary>
		/// Same as <see cref="LeftMax"/>.
		/// </summary>
		public static object GetInt(object value, int maxLength)
		{
			return LeftMax(value, maxLength);
		}

		/// <summary>
		/// Same as <see cref="LeftMax"/>.
		/// </summary>
		public static object Truncate(object value, int maxLength)
		{
			return LeftMax(value, maxLength);
		}

		/// <summary>
		/// <paramref name="value"/> as a parameter value, null as <see cref="DBNull.Value"/>.
		/// </summary>
		public static object Truncate(object value)
		{
			return LeftMax(value, 0);
		}

		/// <summary>
		/// The Guid written in <paramref name="value"/>, or <see cref="DBNull.Value"/> when it holds none.
		/// </summary>
		public static object ToGuidOrNull(string value)
		{
			Guid id;
			if (!string.IsNullOrWhiteSpace(value) && Guid.TryParse(value, out id))
			{
				return id;
			}
			return DBNull.Value;
		}

		private static string Cut(string text, int maxLength)
		{
			if (maxLength > 0 && text.Length > maxLength)
			{
				return text.Substring(0, maxLength);
			}
			return text;
		}
	}
}
