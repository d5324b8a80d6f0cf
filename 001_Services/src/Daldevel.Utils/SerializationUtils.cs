using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.Utils
{
    /// <summary>
    /// XML serialization of objects to and from strings.
    /// </summary>
    public static class SerializationUtils
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// The (cached) XML serializer of a type.
        /// </summary>
        internal static XmlSerializer GetSerializer(Type type)
        {
            return serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }

        /// <summary>
        /// True if the text is a well-formed XML document.
        /// </summary>
        public static bool IsXml(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string trimmed = text.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (!trimmed.StartsWith("<", StringComparison.Ordinal))
            {
                return false;
            }
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(trimmed), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    while (reader.Read())
                    {
                    }
                }
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads an object from its XML.
        /// </summary>
        /// <param name="xml">The XML text.</param>
        /// <param name="throwOnError">True to let a malformed text throw; false to get the default value instead.</param>
        public static T LoadObjectFromString<T>(string xml, bool throwOnError)
        {
            object result = LoadObjectFromString(xml, typeof(T), throwOnError);
            return result is T ? (T)result : default(T);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from its XML; null for an empty text or, unless
        /// <paramref name="throwOnError"/>, for a malformed one.
        /// </summary>
        internal static object LoadObjectFromString(string xml, Type type, bool throwOnError)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                using (StringReader reader = new StringReader(xml.TrimStart('\uFEFF')))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    return GetSerializer(type).Deserialize(xmlReader);
                }
            }
            catch (InvalidOperationException)
            {
                if (throwOnError)
                {
                    throw;
                }
                return null;
            }
            catch (XmlException)
            {
                if (throwOnError)
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// The JSON of an object (Newtonsoft.Json); "null" for null.
        /// </summary>
        public static string ToJSon(this object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// The XML of an object (UTF-8 declaration, indented); empty for null.
        /// </summary>
        public static string SaveObjectToString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    GetSerializer(value.GetType()).Serialize(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
