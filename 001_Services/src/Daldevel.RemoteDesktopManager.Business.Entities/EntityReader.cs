namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Reads typed values from the rows the entities are built from.
	/// </summary>
	internal static class EntityReader
	{
		/// <summary>
		/// Gets the raw value of a column, or null when the column is missing or DBNull.
		/// </summary>
		public static object GetValue(DataRow row, string column)
		{
			if (row == null || row.Table == null || !row.Table.Columns.Contains(column))
			{
				return null;
			}

			object value = row[column];
			return value == DBNull.Value ? null : value;
		}

		/// <summary>
		/// Gets the raw value of a column, or null when the column is missing or DBNull.
		/// </summary>
		public static object GetValue(IDataRecord record, string column)
		{
			if (record == null)
			{
				return null;
			}

			for (int i = 0; i < record.FieldCount; i++)
			{
				if (string.Equals(record.GetName(i), column, StringComparison.OrdinalIgnoreCase))
				{
					return record.IsDBNull(i) ? null : record.GetValue(i);
				}
			}

			return null;
		}

		/// <summary>
		/// Converts a raw value to a string.
		/// </summary>
		public static string ToString(object value)
		{
			return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts a raw value to a boolean.
		/// </summary>
		public static bool ToBoolean(object value, bool defaultValue = false)
		{
			if (value == null)
			{
				return defaultValue;
			}

			if (value is bool)
			{
				return (bool)value;
			}

			string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			bool result;
			if (bool.TryParse(text, out result))
			{
				return result;
			}

			long number;
			if (long.TryParse(text, out number))
			{
				return number != 0;
			}

			return defaultValue;
		}

		/// <summary>
		/// Converts a raw value to an integer.
		/// </summary>
		public static int ToInt(object value, int defaultValue = 0)
		{
			if (value == null)
			{
				return defaultValue;
			}

			if (value is bool)
			{
				return (bool)value ? 1 : 0;
			}

			int result;
			return int.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), out result) ? result : defaultValue;
		}

		/// <summary>
		/// Converts a raw value to a Guid.
		/// </summary>
		public static Guid ToGuid(object value)
		{
			if (value == null)
			{
				return Guid.Empty;
			}

			if (value is Guid)
			{
				return (Guid)value;
			}

			if (value is byte[] && ((byte[])value).Length == 16)
			{
				return new Guid((byte[])value);
			}

			Guid result;
			return Guid.TryParse(value.ToString(), out result) ? result : Guid.Empty;
		}

		/// <summary>
		/// Converts a raw value to a date.
		/// </summary>
		public static DateTime ToDateTime(object value)
		{
			if (value == null)
			{
				return DateTime.MinValue;
			}

			if (value is DateTime)
			{
				return (DateTime)value;
			}

			DateTime result;
			return DateTime.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result) ? result : DateTime.MinValue;
		}

		/// <summary>
		/// Converts a raw value to an enumeration value, by name or by number.
		/// </summary>
		public static T ToEnum<T>(object value, T defaultValue) where T : struct
		{
			if (value == null)
			{
				return defaultValue;
			}

			T result;
			if (Enum.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), true, out result))
			{
				return result;
			}

			return defaultValue;
		}

		/// <summary>
		/// Serializes an object to XML.
		/// </summary>
		public static string ToXml(object value)
		{
			if (value == null)
			{
				return null;
			}

			var serializer = new System.Xml.Serialization.XmlSerializer(value.GetType());
			using (var writer = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture))
			{
				serializer.Serialize(writer, value);
				return writer.ToString();
			}
		}

		/// <summary>
		/// Deserializes an object from XML; returns null when the text is empty or not valid.
		/// </summary>
		public static T FromXml<T>(string xml) where T : class
		{
			if (string.IsNullOrEmpty(xml))
			{
				return null;
			}

			try
			{
				var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
				using (var reader = new System.IO.StringReader(xml))
				{
					return serializer.Deserialize(reader) as T;
				}
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}
	}
}
