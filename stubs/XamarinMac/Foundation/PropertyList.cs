// Stand-in for macOS Foundation: reads XML and binary property lists into NSDictionary, NSArray, NSString,
// NSNumber, NSDate and NSData objects, and writes them back as XML property lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Foundation
{
	/// <summary>
	/// Property list files.
	/// </summary>
	internal static class PropertyList
	{
		#region Reading

		/// <summary>
		/// The root object of a property list file; null when the file is missing or not a property list.
		/// </summary>
		public static NSObject ReadFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;
			try
			{
				var bytes = File.ReadAllBytes(path);
				if (bytes.Length >= 8 && Encoding.ASCII.GetString(bytes, 0, 8) == "bplist00")
					return new BinaryReader(bytes).ReadRoot();
				using (var stream = new MemoryStream(bytes))
				{
					var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
					using (var reader = XmlReader.Create(stream, settings))
					{
						var plist = XDocument.Load(reader).Root;
						if (plist == null || plist.Name.LocalName != "plist")
							return null;
						var root = plist.Elements().FirstOrDefault();
						return root == null ? null : ReadXml(root);
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException || ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException)
			{
				return null;
			}
		}

		static NSObject ReadXml(XElement element)
		{
			switch (element.Name.LocalName)
			{
				case "dict":
					var dictionary = new NSDictionary();
					var children = element.Elements().ToList();
					for (var i = 0; i + 1 < children.Count; i += 2)
					{
						if (children[i].Name.LocalName != "key")
							throw new FormatException("A dict entry does not start with a key.");
						dictionary.Entries[new NSString(children[i].Value)] = ReadXml(children[i + 1]);
					}
					return dictionary;
				case "array":
					return new NSArray(element.Elements().Select(ReadXml));
				case "string":
					return new NSString(element.Value);
				case "integer":
					long integer;
					if (long.TryParse(element.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
						return NSNumber.FromValue(integer);
					return NSNumber.FromValue(ulong.Parse(element.Value.Trim(), CultureInfo.InvariantCulture));
				case "real":
					return NSNumber.FromValue(double.Parse(element.Value.Trim(), CultureInfo.InvariantCulture));
				case "true":
					return NSNumber.FromBoolean(true);
				case "false":
					return NSNumber.FromBoolean(false);
				case "date":
					return NSDate.FromDateTime(DateTime.Parse(element.Value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
				case "data":
					return new NSData(element.Value, NSDataBase64DecodingOptions.IgnoreUnknownCharacters);
				default:
					throw new FormatException("Unknown property list element <" + element.Name.LocalName + ">.");
			}
		}

		/// <summary>
		/// The "bplist00" format: objects addressed through an offset table described by a 32-byte trailer.
		/// </summary>
		sealed class BinaryReader
		{
			readonly byte[] bytes;
			readonly int offsetSize;
			readonly int referenceSize;
			readonly long offsetTable;
			readonly long objectCount;
			readonly long topObject;

			public BinaryReader(byte[] bytes)
			{
				this.bytes = bytes;
				var trailer = bytes.Length - 32;
				offsetSize = bytes[trailer + 6];
				referenceSize = bytes[trailer + 7];
				objectCount = (long)ReadUInt(trailer + 8, 8);
				topObject = (long)ReadUInt(trailer + 16, 8);
				offsetTable = (long)ReadUInt(trailer + 24, 8);
			}

			public NSObject ReadRoot()
			{
				return ReadObject(topObject, 0);
			}

			NSObject ReadObject(long index, int depth)
			{
				if (index < 0 || index >= objectCount || depth > 512)
					throw new FormatException("Bad object reference in binary property list.");
				var offset = (int)ReadUInt((int)(offsetTable + index * offsetSize), offsetSize);
				var marker = bytes[offset];
				var kind = marker >> 4;
				var info = marker & 0xF;
				switch (kind)
				{
					case 0x0:
						if (info == 0x8 || info == 0x9)
							return NSNumber.FromBoolean(info == 0x9);
						return null;
					case 0x1:
						return NSNumber.FromValue(unchecked((long)ReadUInt(offset + 1, 1 << info)));
					case 0x2:
						return NSNumber.FromValue(ReadReal(offset + 1, 1 << info));
					case 0x3:
						return NSDate.FromTimeIntervalSinceReferenceDate(ReadReal(offset + 1, 8));
				}
				int start;
				var count = ReadCount(offset, info, out start);
				switch (kind)
				{
					case 0x4:
						var data = new byte[count];
						Array.Copy(bytes, start, data, 0, count);
						return NSData.FromArray(data);
					case 0x5:
						return new NSString(Encoding.ASCII.GetString(bytes, start, count));
					case 0x6:
						return new NSString(Encoding.BigEndianUnicode.GetString(bytes, start, count * 2));
					case 0xA:
						var items = new List<NSObject>();
						for (var i = 0; i < count; i++)
							items.Add(ReadObject((long)ReadUInt(start + i * referenceSize, referenceSize), depth + 1));
						return new NSArray(items);
					case 0xD:
						var dictionary = new NSDictionary();
						for (var i = 0; i < count; i++)
						{
							var key = ReadObject((long)ReadUInt(start + i * referenceSize, referenceSize), depth + 1);
							var item = ReadObject((long)ReadUInt(start + (count + i) * referenceSize, referenceSize), depth + 1);
							dictionary.Entries[key] = item;
						}
						return dictionary;
				}
				throw new FormatException(string.Format("Unsupported binary property list object 0x{0:x2}.", marker));
			}

			int ReadCount(int offset, int info, out int start)
			{
				if (info != 0xF)
				{
					start = offset + 1;
					return info;
				}
				var size = 1 << (bytes[offset + 1] & 0xF);
				start = offset + 2 + size;
				return (int)ReadUInt(offset + 2, size);
			}

			ulong ReadUInt(int offset, int size)
			{
				ulong value = 0;
				for (var i = 0; i < size; i++)
					value = (value << 8) | bytes[offset + i];
				return value;
			}

			double ReadReal(int offset, int size)
			{
				var raw = new byte[size];
				Array.Copy(bytes, offset, raw, 0, size);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(raw);
				return size == 4 ? BitConverter.ToSingle(raw, 0) : BitConverter.ToDouble(raw, 0);
			}
		}

		#endregion

		#region Writing

		/// <summary>
		/// Writes an object as an XML property list.
		/// </summary>
		public static bool WriteFile(NSObject root, string path, bool atomically)
		{
			if (string.IsNullOrEmpty(path))
				return false;
			try
			{
				var document = new XDocument(
					new XDocumentType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null),
					new XElement("plist", new XAttribute("version", "1.0"), ToXml(root)));
				var settings = new XmlWriterSettings { Indent = true, IndentChars = "\t", Encoding = new UTF8Encoding(false) };
				var target = atomically ? path + ".tmp-" + Guid.NewGuid().ToString("N") : path;
				using (var writer = XmlWriter.Create(target, settings))
					document.Save(writer);
				if (atomically)
				{
					if (File.Exists(path))
						File.Delete(path);
					File.Move(target, path);
				}
				return true;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
			{
				return false;
			}
		}

		static XElement ToXml(NSObject value)
		{
			var dictionary = value as NSDictionary;
			if (dictionary != null)
			{
				var element = new XElement("dict");
				foreach (var entry in dictionary.Entries)
				{
					element.Add(new XElement("key", entry.Key.ToString()));
					element.Add(ToXml(entry.Value));
				}
				return element;
			}
			var array = value as NSArray;
			if (array != null)
				return new XElement("array", array.Items.Select(ToXml));
			var number = value as NSNumber;
			if (number != null)
			{
				if (number.Value is bool)
					return new XElement((bool)number.Value ? "true" : "false");
				if (number.Value is double)
					return new XElement("real", ((double)number.Value).ToString("R", CultureInfo.InvariantCulture));
				return new XElement("integer", number.Description);
			}
			var date = value as NSDate;
			if (date != null)
				return new XElement("date", date.ToDateTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
			var data = value as NSData;
			if (data != null)
				return new XElement("data", Convert.ToBase64String(data.ToArray()));
			if (value == null)
				throw new ArgumentException("A property list can not hold nil.");
			return new XElement("string", value.ToString());
		}

		#endregion

		#region Description

		/// <summary>
		/// The old-style (OpenStep) text of a property list object, as NSDictionary and NSArray describe themselves.
		/// </summary>
		public static string Describe(NSObject value, int indent)
		{
			var pad = new string(' ', indent * 4);
			var dictionary = value as NSDictionary;
			if (dictionary != null)
			{
				var text = new StringBuilder("{\n");
				foreach (var entry in dictionary.Entries)
					text.Append(pad).Append("    ").Append(Quote(entry.Key)).Append(" = ").Append(Describe(entry.Value, indent + 1)).Append(";\n");
				return text.Append(pad).Append('}').ToString();
			}
			var array = value as NSArray;
			if (array != null)
			{
				var text = new StringBuilder("(\n");
				for (var i = 0; i < array.Items.Count; i++)
					text.Append(pad).Append("    ").Append(Describe(array.Items[i], indent + 1)).Append(i + 1 < array.Items.Count ? ",\n" : "\n");
				return text.Append(pad).Append(')').ToString();
			}
			return Quote(value);
		}

		static string Quote(NSObject value)
		{
			if (value == null)
				return "(null)";
			var text = value.ToString();
			if (!(value is NSString) || (text.Length > 0 && text.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '$' || c == '/' || c == ':' || c == '-')))
				return text;
			return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
		}

		#endregion
	}
}
