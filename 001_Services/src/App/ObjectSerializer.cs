using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace App
{
    /// <summary>
    /// Serializes the program's objects (entries, settings, attachments, exports) to XML (and JSON where the data
    /// comes as JSON), to strings, bytes and files.
    /// </summary>
    public static class ObjectSerializer
    {
        private static readonly ConcurrentDictionary<string, XmlSerializer> serializers = new ConcurrentDictionary<string, XmlSerializer>();
        private static readonly ConcurrentDictionary<string, Type> rootTypes = new ConcurrentDictionary<string, Type>(StringComparer.Ordinal);
        private const string EncryptedFileEntropy = "ObjectSerializer.EncryptedFile";

        /// <summary>
        /// True to load entries through the connection loader (set from the options); kept for the loaders that read it.
        /// </summary>
        public static bool UseConnectionLoaderManager { get; set; }

        #region Serializers

        /// <summary>
        /// The (cached) XML serializer of a type, with optional extra types it may contain.
        /// </summary>
        public static XmlSerializer GetSerializer(Type type, Type[] extraTypes)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            string key = type.AssemblyQualifiedName + (extraTypes == null ? string.Empty : "|" + string.Join("|", extraTypes.Select(t => t.AssemblyQualifiedName)));
            // The overload with extra types builds the serializer itself rather than looking for a pre-generated
            // serializer assembly named by [XmlSerializerAssembly] (which this build does not make).
            return serializers.GetOrAdd(key, k => new XmlSerializer(type, extraTypes ?? Type.EmptyTypes));
        }

        #endregion

        #region Tests

        /// <summary>
        /// True if the text is a well-formed XML document.
        /// </summary>
        public static bool IsXml(string text)
        {
            return SerializationUtils.IsXml(text);
        }

        /// <summary>
        /// True if the text is the XML of a serialized object (an XML declaration or a root element).
        /// </summary>
        public static bool IsSerializedXml(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string trimmed = text.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            return (trimmed.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase) || trimmed.StartsWith("<", StringComparison.Ordinal)) && IsXml(trimmed);
        }

        /// <summary>
        /// True if the text is an absolute URI.
        /// </summary>
        public static bool IsValidUri(string text)
        {
            Uri uri;
            return !string.IsNullOrEmpty(text) && Uri.TryCreate(text.Trim(), UriKind.Absolute, out uri);
        }

        /// <summary>
        /// True if the file is in the old binary format (neither XML nor JSON).
        /// </summary>
        public static bool IsLegacyFormat(string path)
        {
            if (!FileUtils.FileIsValid(path))
            {
                return false;
            }
            using (StreamReader reader = new StreamReader(path, true))
            {
                int c;
                while ((c = reader.Read()) >= 0)
                {
                    if (!char.IsWhiteSpace((char)c) && c != '\uFEFF')
                    {
                        return c != '<' && c != '{' && c != '[';
                    }
                }
            }
            return false;
        }

        #endregion

        #region To text and bytes

        /// <summary>
        /// XML of an object (UTF-8, indented); empty for null.
        /// </summary>
        public static string Serialize(object value)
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
                    GetSerializer(value.GetType(), null).Serialize(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Same as <see cref="Serialize"/>.
        /// </summary>
        public static string SerializeObject(object value)
        {
            return Serialize(value);
        }

        /// <summary>
        /// Same as <see cref="Serialize"/>.
        /// </summary>
        public static string SerializeToString(object value)
        {
            return Serialize(value);
        }

        /// <summary>
        /// Same as <see cref="Serialize"/>.
        /// </summary>
        public static string SerializeToXml(object value)
        {
            return Serialize(value);
        }

        /// <summary>
        /// Same as <see cref="Serialize"/>.
        /// </summary>
        public static string ToXml(object value)
        {
            return Serialize(value);
        }

        /// <summary>
        /// UTF-8 bytes of the XML of an object.
        /// </summary>
        public static byte[] SerializeToBytes(object value)
        {
            return Encoding.UTF8.GetBytes(Serialize(value));
        }

        #endregion

        #region From text and bytes

        /// <summary>
        /// Reads an object of <paramref name="type"/> from XML (or JSON when the text is JSON).
        /// </summary>
        /// <param name="text">The serialized object.</param>
        /// <param name="type">Its type.</param>
        /// <param name="throwOnError">True to let a malformed text throw; false to get null instead.</param>
        /// <param name="extraTypes">Extra types the object may contain (may be null).</param>
        public static object Deserialize(string text, Type type, bool throwOnError, Type[] extraTypes)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            string trimmed = text.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (trimmed.StartsWith("{", StringComparison.Ordinal) || trimmed.StartsWith("[", StringComparison.Ordinal))
            {
                return JSonToObject(trimmed, type, throwOnError, null);
            }
            try
            {
                using (StringReader reader = new StringReader(trimmed))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    return GetSerializer(type, extraTypes).Deserialize(xmlReader);
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is XmlException)
            {
                if (throwOnError)
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from XML.
        /// </summary>
        public static object Deserialize(string text, Type type, bool throwOnError)
        {
            return Deserialize(text, type, throwOnError, null);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from the UTF-8 bytes of its XML.
        /// </summary>
        public static object Deserialize(byte[] data, Type type, bool throwOnError)
        {
            return data == null || data.Length == 0 ? null : Deserialize(StringUtils.FromBytes(data), type, throwOnError, null);
        }

        /// <summary>
        /// Reads an object of <typeparamref name="T"/> from XML.
        /// </summary>
        public static T Deserialize<T>(string text, bool throwOnError)
        {
            object result = Deserialize(text, typeof(T), throwOnError, null);
            return result is T ? (T)result : default(T);
        }

        /// <summary>
        /// Reads an object of <typeparamref name="T"/> from XML; a malformed text throws.
        /// </summary>
        public static T Deserialize<T>(string text)
        {
            return Deserialize<T>(text, true);
        }

        /// <summary>
        /// Reads an object from XML whose root element names its type (a class of the program with that name or
        /// XML root name); null when the text is empty or the type unknown.
        /// </summary>
        public static object Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            string rootName = null;
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(text.TrimStart('\uFEFF')), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    if (reader.MoveToContent() == XmlNodeType.Element)
                    {
                        rootName = reader.LocalName;
                    }
                }
            }
            catch (XmlException)
            {
                return null;
            }
            Type type = rootName == null ? null : FindRootType(rootName);
            return type == null ? null : Deserialize(text, type, false, null);
        }

        private static Type FindRootType(string rootName)
        {
            return rootTypes.GetOrAdd(rootName, name =>
            {
                Type byName = null;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic || assembly.GlobalAssemblyCache)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null).ToArray();
                    }
                    foreach (Type type in types)
                    {
                        if (!type.IsPublic || type.IsAbstract || type.IsGenericTypeDefinition)
                        {
                            continue;
                        }
                        XmlRootAttribute root = type.GetCustomAttribute<XmlRootAttribute>();
                        if (root != null && root.ElementName == name)
                        {
                            return type;
                        }
                        if (byName == null && type.Name == name && type.GetConstructor(Type.EmptyTypes) != null)
                        {
                            byName = type;
                        }
                    }
                }
                return byName;
            });
        }

        /// <summary>
        /// Same as <see cref="Deserialize{T}(string, bool)"/>.
        /// </summary>
        public static T DeserializeFromString<T>(string text, bool throwOnError)
        {
            return Deserialize<T>(text, throwOnError);
        }

        /// <summary>
        /// Same as <see cref="Deserialize(string, Type, bool, Type[])"/>.
        /// </summary>
        public static object DeserializeFromString(string text, Type type, bool throwOnError, Type[] extraTypes)
        {
            return Deserialize(text, type, throwOnError, extraTypes);
        }

        /// <summary>
        /// Same as <see cref="Deserialize{T}(string, bool)"/>.
        /// </summary>
        public static T FromXml<T>(string xml, bool throwOnError)
        {
            return Deserialize<T>(xml, throwOnError);
        }

        /// <summary>
        /// Reads an entity from the XML a server returned.
        /// </summary>
        public static T ToEntity<T>(string xml, bool throwOnError)
        {
            return Deserialize<T>(xml, throwOnError);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from the UTF-8 bytes of its XML; null for no bytes.
        /// </summary>
        public static object ByteArrayToObject(byte[] data, Type type)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            return Deserialize(StringUtils.FromBytes(data), type, true, null);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from JSON.
        /// </summary>
        public static object JSonToObject(string json, Type type, bool throwOnError, JsonSerializerSettings settings)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return settings == null ? JsonConvert.DeserializeObject(json, type) : JsonConvert.DeserializeObject(json, type, settings);
            }
            catch (JsonException)
            {
                if (throwOnError)
                {
                    throw;
                }
                return null;
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// Writes the XML of an object to a file (creating its folder).
        /// </summary>
        public static void SaveToFile(string path, object value)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string temp = path + ".tmp";
            File.WriteAllText(temp, Serialize(value), new UTF8Encoding(false));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
        }

        /// <summary>
        /// Same as <see cref="SaveToFile"/>.
        /// </summary>
        public static void SaveXmlFile(string path, object value)
        {
            SaveToFile(path, value);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from an XML file; null when the file is missing.
        /// </summary>
        public static object LoadFromFile(string path, Type type)
        {
            if (!FileUtils.FileIsValid(path))
            {
                return null;
            }
            return Deserialize(FileUtils.ReadAllText(path), type, true, null);
        }

        /// <summary>
        /// Reads an object of <typeparamref name="T"/> from an XML file; default when the file is missing.
        /// </summary>
        public static T LoadFromFile<T>(string path, bool throwOnError)
        {
            if (!FileUtils.FileIsValid(path))
            {
                return default(T);
            }
            return Deserialize<T>(FileUtils.ReadAllText(path), throwOnError);
        }

        /// <summary>
        /// Same as <see cref="LoadFromFile(string, Type)"/>.
        /// </summary>
        public static object LoadXmlFile(string path, Type type)
        {
            return LoadFromFile(path, type);
        }

        /// <summary>
        /// Same as <see cref="LoadFromFile(string, Type)"/>.
        /// </summary>
        public static object DeserializeFile(string path, Type type)
        {
            return LoadFromFile(path, type);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from the XML file <paramref name="path"/> (same as <see cref="LoadFromFile(string, Type)"/>).
        /// </summary>
        public static object Deserialize(string path, Type type)
        {
            return LoadFromFile(path, type);
        }

        /// <summary>
        /// Writes the XML of an object to the file <paramref name="path"/> (same as <see cref="SaveToFile"/>).
        /// </summary>
        public static void Serialize(string path, object value)
        {
            SaveToFile(path, value);
        }

        /// <summary>
        /// Writes the XML of an object to the file <paramref name="path"/> (same as <see cref="SaveToFile"/>).
        /// </summary>
        public static void SerializeToFile(string path, object value)
        {
            SaveToFile(path, value);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from the XML file <paramref name="path"/> (same as <see cref="LoadFromFile(string, Type)"/>).
        /// </summary>
        public static object DeserializeFromFile(string path, Type type)
        {
            return LoadFromFile(path, type);
        }

        /// <summary>
        /// Writes the XML of an object to a file encrypted with the program's key.
        /// </summary>
        public static void SaveToEncryptedFile(string path, object value)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, StringCipher.Encrypt(Serialize(value), StringCipher.GetDefaultKey(), EncryptedFileEntropy), Encoding.ASCII);
        }

        /// <summary>
        /// Reads an object written by <see cref="SaveToEncryptedFile"/>; null when the file is missing.
        /// </summary>
        public static object LoadFromEncryptedFile(string path, Type type)
        {
            if (!FileUtils.FileIsValid(path))
            {
                return null;
            }
            string xml = StringCipher.Decrypt(File.ReadAllText(path, Encoding.ASCII).Trim(), StringCipher.GetDefaultKey(), EncryptedFileEntropy);
            return Deserialize(xml, type, true, null);
        }

        #endregion
    }
}
