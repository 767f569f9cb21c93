/*
 * Holds one editable entry of a configuration collection as a bag of values keyed by name; the bag
 * can be filled from a configuration element and turned back into one by CreateElement. For each
 * element type, the generic layer reads the configuration properties once into static lists of
 * known, key and required names, plus validators per property. The indexer accepts only known
 * names, and captions, override names and validation are all derived from those lists. The
 * containing collection node assigns Owner and Index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using EnterpriseLibraryExtensions.EnvironmentalOverrides;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;
using System.Reflection;

namespace EnterpriseLibraryExtensions.NakedNode
{
	[TypeDescriptionProvider(typeof(NakedConfigurationNodeDescriptorProvider))]
	public abstract class CollectionItem : IOverriddenPropertyNameProvider
	{
		private int _index;
		public abstract string GetCategoryCaption();
		private ConfigurationNode _owner;
		public abstract Type GetConfigurationType();
		public abstract object this[string propertyName] { get; set; }

		[Browsable(false)]
		public int Index
		{
			get
			{
				return this._index;
			}
			set
			{
				this._index = value;
			}
		}

		internal abstract string KeyString { get; }

		/// <summary>
		/// Example: Index 2, caption "web" and property "Timeout" give "2. web Timeout"; the key
		/// form below drops the index, so it stays the same when items are renumbered.
		/// </summary>
		public virtual string GetOverriddenPropertyName(string propertyName)
		{
			return string.Format("{0}. {1} {2}", Index, GetCategoryCaption(), propertyName);
		}

		public virtual string GetOverriddenPropertyKey(string propertyName)
		{
			return string.Format("{0} {1}", GetCategoryCaption(), propertyName);
		}

		public virtual void Validate(IList<ValidationError> errors)
		{
		}

		public ConfigurationNode Owner
		{
			get
			{
				return this._owner;
			}
			set
			{
				this._owner = value;
			}
		}
	}

	public abstract class CollectionItem<TConfigurationElement> : CollectionItem
		where TConfigurationElement : ConfigurationElement
	{
		/// <summary>
		/// These statics exist once per closed generic type, so each TConfigurationElement gets its
		/// own lists; the static constructor fills them once and all items of that type then share
		/// them.
		/// </summary>
		private static List<string> _knownProperties = new List<string>();
		private static List<string> _keyFields = new List<string>();
		private static List<string> _requiredFields = new List<string>();
		private static readonly List<ConfigurationPropertyAttribute> _configurationProperties = null;
		private static Dictionary<string, List<ConfigurationValidatorBase>> _propertiesWithValidation = new Dictionary<string, List<ConfigurationValidatorBase>>();
		private static Dictionary<string, string> _configurationPropertyNameMap;

		static CollectionItem()
		{
			_configurationPropertyNameMap = Utility.GetConfigurationPropertyNameMap(typeof(TConfigurationElement));
			_configurationProperties = Utility.GetConfigurationProperties(typeof(TConfigurationElement));
			_configurationProperties.ForEach(property =>
				{
					if (property.IsKey) _keyFields.Add(property.Name);
					if (property.IsRequired) _requiredFields.Add(property.Name);
					_knownProperties.Add(property.Name);
				});

			// Validators come from attributes on the element's CLR properties but are stored under
			// the configuration name from the map, and Validate later reads that name through the
			// indexer; properties absent from the map get no entry.
			foreach (var property in typeof(TConfigurationElement).GetProperties())
			{
				if (_configurationPropertyNameMap.ContainsKey(property.Name))
				{
					string key = _configurationPropertyNameMap[property.Name];
					_propertiesWithValidation[key] = new List<ConfigurationValidatorBase>();
					foreach (ConfigurationValidatorAttribute validator in property.GetCustomAttributes(typeof(ConfigurationValidatorAttribute), true))
					{
						_propertiesWithValidation[key].Add(validator.ValidatorInstance);
					}
				}
			}
		}

		protected CollectionItem()
		{
		}

		protected CollectionItem(TConfigurationElement element)
		{
			// Copies every property the element reports into the bag under its configuration name;
			// a name outside the known list goes to UnknownPropertySet, which throws unless
			// overridden.
			foreach (PropertyInformation prop in element.ElementInformation.Properties)
			{
				this[prop.Name] = prop.Value;
			}
		}

		public override Type GetConfigurationType()
		{
			return typeof(TConfigurationElement);
		}

		public override string GetCategoryCaption()
		{
			string text = string.Empty;
			// One key field gives its value as text (empty when null), no key field gives empty,
			// and several give KeyString, e.g. "name = 'a'type = 'b'".
			switch (_keyFields.Count)
			{
				case 1:
					text = this[_keyFields[0]] == null ? string.Empty : this[_keyFields[0]].ToString();
					break;
				case 0:
					break;
				default:
					text = this.KeyString;
					break;
			}
			return text;
		}

		private Hashtable _propertyValues = new Hashtable();

		public override object this[string propertyName]
		{
			get
			{
				if (!_knownProperties.Contains(propertyName)) return this.UnknownPropertyGet(propertyName);
				return _propertyValues[propertyName];
			}
			set
			{
				// When an override of UnknownPropertySet returns instead of throwing, the value is
				// still stored below, but the getter keeps routing that name to
				// UnknownPropertyGet.
				if (!_knownProperties.Contains(propertyName)) this.UnknownPropertySet(propertyName, value);
				_propertyValues[propertyName] = value;
			}
		}

		protected virtual void UnknownPropertySet(string name, object value)
		{
			throw new InvalidOperationException(string.Format("Unkown property: {0}", name));
		}
		protected virtual object UnknownPropertyGet(string name)
		{
			throw new InvalidOperationException(string.Format("Unkown property: {0}", name));
		}

		public override void Validate(IList<ValidationError> errors)
		{
			foreach (var fieldName in _requiredFields)
			{
				// A required field counts as missing when it is null or the empty string; the
				// value is read straight from the bag, bypassing the indexer.
				if (this._propertyValues[fieldName] == null || (this._propertyValues[fieldName] is string && ((string)this._propertyValues[fieldName]) == string.Empty))
				{
					errors.Add(new ValidationError(this.Owner, "Collection", string.Format("Property {0} on item {1} cannot be empty.", fieldName, this.GetCategoryCaption())));
				}
			}
			// This tests the whole list that was passed in, so any error already present,
			// including ones added by earlier items of the same collection, skips the per-property
			// validators.
			if (errors.Count == 0)
			{
				foreach (string prop in _propertiesWithValidation.Keys)
				{
					foreach (var validator in _propertiesWithValidation[prop])
					{
						try
						{
							// Null values are not validated; a validator signals failure by
							// throwing, and the message of any exception becomes an error instead
							// of propagating.
							if (this[prop] != null) validator.Validate(this[prop]);
						}
						catch (ConfigurationErrorsException cx)
						{
							errors.Add(new ValidationError(this.Owner, "Collection", cx.Message));
						}
						catch (Exception x)
						{
							errors.Add(new ValidationError(this.Owner, "Collection", x.Message));
						}
					}
				}
			}
			base.Validate(errors);
		}


		internal override string KeyString
		{
			get
			{
				string keyString = string.Empty;
				// Pairs are joined in key-field order with no separator between them.
				_keyFields.ForEach(keyFieldName => { keyString += string.Format("{0} = '{1}'", keyFieldName, this[keyFieldName]); });
				return keyString;

			}
		}

		public abstract TConfigurationElement CreateElement();
	}
}
