using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace App
{
	/// <summary>
	/// A resource manager backed by the public static properties of a resource class
	/// (<see cref="Messages"/>, <see cref="LabelSource"/>, ...): the property name is the resource name, its value
	/// the resource. The texts are the English ones whatever the culture asked for.
	/// </summary>
	internal sealed class TextResourceManager : ResourceManager
	{
		#region Fields

		private readonly Type resourceType;
		private readonly Func<object, object> convert;
		private readonly Lazy<Dictionary<string, object>> values;
		private readonly Lazy<ResourceSet> resourceSet;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a resource manager over the static properties of <paramref name="resourceType"/>.
		/// </summary>
		public TextResourceManager(Type resourceType)
			: this(resourceType, null)
		{
		}

		/// <summary>
		/// Creates a resource manager over the static properties of <paramref name="resourceType"/>, whose values
		/// are passed through <paramref name="convert"/> (for instance image keys made into images).
		/// </summary>
		public TextResourceManager(Type resourceType, Func<object, object> convert)
		{
			this.resourceType = resourceType;
			this.convert = convert;
			this.values = new Lazy<Dictionary<string, object>>(this.ReadValues);
			this.resourceSet = new Lazy<ResourceSet>(() => new ResourceSet(new DictionaryResourceReader(this.values.Value)));
		}

		#endregion

		#region Properties

		/// <summary>
		/// The name of the resource class.
		/// </summary>
		public override string BaseName
		{
			get { return this.resourceType.FullName; }
		}

		/// <summary>
		/// The resource class.
		/// </summary>
		public override Type ResourceSetType
		{
			get { return typeof(ResourceSet); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the text named <paramref name="name"/>, or null when there is none.
		/// </summary>
		public override string GetString(string name)
		{
			return this.GetString(name, null);
		}

		/// <summary>
		/// Returns the text named <paramref name="name"/>, or null when there is none.
		/// </summary>
		public override string GetString(string name, CultureInfo culture)
		{
			return this.GetObject(name, culture) as string;
		}

		/// <summary>
		/// Returns the resource named <paramref name="name"/>, or null when there is none.
		/// </summary>
		public override object GetObject(string name)
		{
			return this.GetObject(name, null);
		}

		/// <summary>
		/// Returns the resource named <paramref name="name"/>, or null when there is none.
		/// </summary>
		public override object GetObject(string name, CultureInfo culture)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			object value;
			if (this.values.Value.TryGetValue(name, out value))
			{
				return value;
			}

			if (this.IgnoreCase)
			{
				foreach (var pair in this.values.Value)
				{
					if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
					{
						return pair.Value;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns every resource of the class, whatever the culture.
		/// </summary>
		public override ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
		{
			return this.resourceSet.Value;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Returns every resource of the class, whatever the culture.
		/// </summary>
		protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
		{
			return this.resourceSet.Value;
		}

		#endregion

		#region Private Methods

		private Dictionary<string, object> ReadValues()
		{
			var result = new Dictionary<string, object>(StringComparer.Ordinal);
			foreach (var property in this.resourceType.GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				if (property.GetIndexParameters().Length != 0 || property.PropertyType == typeof(ResourceManager))
				{
					continue;
				}

				var value = property.GetValue(null, null);
				result[property.Name] = this.convert == null ? value : this.convert(value);
			}

			return result;
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Hands a dictionary to a <see cref="ResourceSet"/>.
		/// </summary>
		private sealed class DictionaryResourceReader : IResourceReader
		{
			private readonly Dictionary<string, object> values;

			public DictionaryResourceReader(Dictionary<string, object> values)
			{
				this.values = values;
			}

			public void Close()
			{
			}

			public void Dispose()
			{
			}

			public IDictionaryEnumerator GetEnumerator()
			{
				var table = new Hashtable(this.values.Count);
				foreach (var pair in this.values)
				{
					table[pair.Key] = pair.Value;
				}

				return table.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}
		}

		#endregion
	}
}
