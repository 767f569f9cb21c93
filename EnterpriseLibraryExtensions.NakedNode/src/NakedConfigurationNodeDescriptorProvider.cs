/*
 * Gives the designer's property grid one flattened view of a NakedConfigurationNode.
 * GetTypeDescriptor returns a custom descriptor that gathers properties from the node's wrapped
 * object, extender properties on the node, any unioned objects and, for collection nodes, each
 * collection item under its own category. A CollectionItem instead gets a descriptor built from
 * the ConfigurationProperty members of its configuration element type. Every property is wrapped
 * in a descriptor that takes its converter, editor, display type and refresh behaviour from
 * attributes and Site services, and forwards reads and writes to the object or item it was built
 * for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Drawing.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using EnterpriseLibraryExtensions.EnvironmentalOverrides;

namespace EnterpriseLibraryExtensions.NakedNode
{
	class NakedConfigurationNodeDescriptorProvider : TypeDescriptionProvider
	{
		/// <summary>
		/// Nodes and collection items get custom descriptors; any other instance gets the base
		/// provider's description.
		/// </summary>
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			NakedConfigurationNode node = instance as NakedConfigurationNode;
			if (node != null)
				return new NakedConfigurationNodeTypeDescriptor(node, node.TheObject, node.UnionedObjects);

			CollectionItem collectionItem = instance as CollectionItem;
			if (collectionItem != null)
				return new NakedConfigurationNodeCollectionItemTypeDescriptor(collectionItem, collectionItem.GetConfigurationType());

			return base.GetTypeDescriptor(objectType, instance);
		}

		/// <summary>
		/// Describes one CollectionItem by reflecting over its configuration element type rather
		/// than over the item's own type.
		/// </summary>
		private class NakedConfigurationNodeCollectionItemTypeDescriptor : CustomTypeDescriptor
		{
			private IPropertyAttributeService _propertyAttributeService;
			private CollectionItem _collectionItem;
			private Type _configurationElementType;

			public NakedConfigurationNodeCollectionItemTypeDescriptor(CollectionItem collectionItem, Type configurationElementType)
			{
				// Services come from the owning node's Site, so the item's Owner must already be
				// sited when this descriptor is built.
				_propertyAttributeService = (IPropertyAttributeService)collectionItem.Owner.Site.GetService(typeof(IPropertyAttributeService));
				_configurationElementType = configurationElementType;
				_collectionItem = collectionItem;
			}
			public override PropertyDescriptorCollection GetProperties()
			{
				return GetProperties(new Attribute[] { });
			}

			/// <summary>
			/// The attributes argument plays no part in the selection: each public property
			/// carrying ConfigurationPropertyAttribute, inherited ones included, becomes a
			/// descriptor.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				List<PropertyDescriptor> configurationPropertyDescriptors = new List<PropertyDescriptor>();
				foreach (PropertyInfo propertyInfo in _configurationElementType.GetProperties())
				{
					if (propertyInfo.IsDefined(typeof(ConfigurationPropertyAttribute), true))
					{
						ConfigurationPropertyAttribute configurationProperty = propertyInfo.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true)[0] as ConfigurationPropertyAttribute;
						if (configurationProperty != null)
						{
							// An empty current set is passed, so the descriptor's attributes are
							// whatever the service returns for this element type and property
							// name.
							List<Attribute> propertyAttributes = _propertyAttributeService.GetAttributesForProperty(new Attribute[]{}, _configurationElementType, propertyInfo.Name);
							configurationPropertyDescriptors.Add(new NakedConfigurationNodeCollectionItemPropertyDescriptor(_collectionItem, propertyInfo, configurationProperty, propertyAttributes));
						}
					}
				}
				return new PropertyDescriptorCollection(configurationPropertyDescriptors.ToArray());
			}
		}

		/// <summary>
		/// Shared base for the grid descriptors. Subclasses supply the raw get and set, while this
		/// class converts between the stored type and the displayed type, chooses the converter and
		/// editor, and refreshes the grid after a change.
		/// </summary>
		private abstract class NakedConfigurationNodePropertyDescriptorBase : PropertyDescriptor
		{
			private UITypeEditor _editor;
			private TypeConverter _converter;
			private TypeConverter _internalConverter;
			private IUIService _uiService;
			private Type _propertyType;
			private Type _internalPropertyType;
			private bool _refreshPropertyGridOnSet;

			protected abstract void ActualSetValue(object component, object value);
			protected abstract object ActualGetValue(object component);

			protected NakedConfigurationNodePropertyDescriptorBase(string propertyName, List<Attribute> attributes, IServiceProvider serviceProvider, Type propertyType)
				: base(propertyName, attributes.ToArray())
			{
				// Each setting is read with FindLast, so when an attribute kind appears more than
				// once, the one nearest the end of the list wins.
				RefreshPropertyGridAttribute rpgAttribute = attributes.FindLast(delegate(Attribute a)
				{
					return (a is RefreshPropertyGridAttribute);
				}) as RefreshPropertyGridAttribute;
				if (rpgAttribute != null)
				{
					_refreshPropertyGridOnSet = rpgAttribute.RefreshPropertyGridOnSet;
				}

				_uiService = (IUIService)serviceProvider.GetService(typeof(IUIService));

				TypeAttribute typeAttribute = attributes.FindLast(delegate(Attribute a) 
				{
					return (a is TypeAttribute);
				}) as TypeAttribute;

				// A TypeAttribute splits the two types. PropertyType becomes the display type it
				// names, InternalPropertyType keeps the real stored type, and its converter maps
				// between them in GetValue and ConvertValueForSet.
				if (typeAttribute != null)
				{
					_propertyType = typeAttribute.Type;
					_internalConverter = Activator.CreateInstance(typeAttribute.TypeConverter) as TypeConverter;
				}
				else
				{
					_propertyType = propertyType;
				}

				_internalPropertyType = propertyType;

				// Converters are chosen in this order: the service entry for the stored type, then
				// a TypeConverterAttribute whose name Type.GetType resolves, and otherwise
				// base.Converter through the Converter getter.
				ITypeConverterService converterService = (ITypeConverterService)serviceProvider.GetService(typeof(ITypeConverterService));
				_converter = converterService.GetTypeConverterForType(propertyType);
				if (_converter == null)
				{
					TypeConverterAttribute conversionAttribute = attributes.FindLast(delegate(Attribute a)
					{
						return (a is TypeConverterAttribute);
					}) as TypeConverterAttribute;
					// A converter named without its assembly is left to the base Converter, which
					// looks it up in the assembly of the component type.
					Type converterType = conversionAttribute == null ? null : Type.GetType(conversionAttribute.ConverterTypeName);
					if (converterType != null)
					{
						_converter = Activator.CreateInstance(converterType) as TypeConverter;
					}
				}

				// The editor is looked up for the stored type, not the display type; a null editor
				// leaves GetEditor to the base lookup.
				ITypeEditorService editorService = (ITypeEditorService)serviceProvider.GetService(typeof(ITypeEditorService));
				_editor = editorService.GetEditor(propertyType);
			}

			protected override void OnValueChanged(object component, EventArgs e)
			{
				base.OnValueChanged(component, e);
				if (_refreshPropertyGridOnSet)
				{
					_uiService.RefreshPropertyGrid();
				}
			}

			public override TypeConverter Converter
			{
				get
				{
					if (_converter != null)
						return _converter;
					return base.Converter;
				}
			}

			public override void SetValue(object component, object value)
			{
				// The new value is compared by reference with the displayed value before
				// conversion. When they differ, the converted value is stored and OnValueChanged
				// fires, which may refresh the grid.
				if (GetValue(component) != value)
				{
					ActualSetValue(component, ConvertValueForSet(value));
					OnValueChanged(component, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Values that are null or already assignable to the stored type pass through.
			/// Otherwise the TypeAttribute converter is tried first, then Converter, and a value
			/// neither can convert becomes null. For example, a string "5" for an Int32 property is
			/// turned into 5 by Int32Converter when no other converter applies.
			/// </summary>
			protected object ConvertValueForSet(object value)
			{
				object convertedValue = value;
				if (value != null && !InternalPropertyType.IsAssignableFrom(value.GetType()))
				{
					if (_internalConverter != null && _internalConverter.CanConvertFrom(value.GetType()))
					{
						convertedValue = _internalConverter.ConvertFrom(value);
					}
					else if (Converter.CanConvertFrom(value.GetType()))
					{
						convertedValue = Converter.ConvertFrom(value);
					}
					else
					{
						return null;
					}
				}
				return convertedValue;
			}

			public override object GetValue(object component)
			{
				object value = ActualGetValue(component);
				// Conversion to the display type happens only when a TypeAttribute converter
				// exists and the stored value does not already fit PropertyType; otherwise the raw
				// value is returned.
				if (value != null && !PropertyType.IsAssignableFrom(value.GetType()) && _internalConverter != null)
				{
					value = _internalConverter.ConvertTo(value, PropertyType);
				}
				return value;
			}

			public override Type PropertyType
			{
				get
				{
					return _propertyType;
				}
			}

			internal Type InternalPropertyType
			{
				get
				{
					return _internalPropertyType;
				}
			}

			public override object GetEditor(Type editorBaseType)
			{
				if (editorBaseType == typeof(UITypeEditor) && _editor != null)
				{
					return _editor;
				}
				return base.GetEditor(editorBaseType);
			}

			public override bool CanResetValue(object component)
			{
				return true;
			}
		}


		/// <summary>
		/// Edits one named configuration property through the CollectionItem indexer; reads and
		/// writes use the bound item, not the component argument.
		/// </summary>
		private class NakedConfigurationNodeCollectionItemPropertyDescriptor : NakedConfigurationNodePropertyDescriptorBase
		{
			private CollectionItem _collectionItem;
			private ConfigurationPropertyAttribute _configurationProperty;

			public NakedConfigurationNodeCollectionItemPropertyDescriptor(CollectionItem collectionItem, PropertyInfo property, ConfigurationPropertyAttribute configurationProperty, List<Attribute> attributes)
				: base(property.Name, attributes, collectionItem.Owner.Site, property.PropertyType)
			{
				_configurationProperty = configurationProperty;
				_collectionItem = collectionItem;
			}

			public override Type ComponentType
			{
				get
				{
					return _collectionItem.GetType();
				}
			}

			protected override object ActualGetValue(object component)
			{
				// A missing value is filled from the attribute's DefaultValue, converted to the
				// stored type, so the first read also writes into the item.
				if (_collectionItem[_configurationProperty.Name] == null)
				{
					// Need to set this for the item to be saved to config
					_collectionItem[_configurationProperty.Name] = ConvertValueForSet(_configurationProperty.DefaultValue);
				}
				return _collectionItem[_configurationProperty.Name];
			}

			public override bool IsReadOnly
			{
				get
				{
					// When no ReadOnlyAttribute was given, the collection returns that attribute's
					// default, which is not read-only.
					return ((ReadOnlyAttribute)Attributes[typeof(ReadOnlyAttribute)]).IsReadOnly;
				}
			}

			public override void ResetValue(object component)
			{
			}

			protected override void ActualSetValue(object component, object value)
			{
				_collectionItem[_configurationProperty.Name] = value;
			}

			public override bool ShouldSerializeValue(object component)
			{
				// Returning false tells the grid no value differs from its default, so no value is
				// shown in bold.
				return false;
			}
		}

		/// <summary>
		/// Merges properties of several objects into one list for a node, with each descriptor
		/// bound to the object it came from.
		/// </summary>
		private class NakedConfigurationNodeTypeDescriptor : CustomTypeDescriptor
		{
			private IPropertyAttributeService _propertyAttributeService;
			private IExtenderListService _extenderService;
			private ConfigurationNode _node;
			private object _primaryInstance;
			private object[] _unionedInstances;

			public NakedConfigurationNodeTypeDescriptor(ConfigurationNode node, object primaryInstance, object[] unionedInstances)
			{
				_extenderService = (IExtenderListService)node.Site.GetService(typeof(IExtenderListService));
				_propertyAttributeService = (IPropertyAttributeService)node.Site.GetService(typeof(IPropertyAttributeService));
				_node = node;
				_primaryInstance = primaryInstance;
				_unionedInstances = unionedInstances;
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				return GetProperties(new Attribute[] { });
			}

			/// <summary>
			/// Properties are appended in this order: the primary object, the node's extender
			/// properties, each unioned object, then each collection item.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				List<NakedConfigurationNodePropertyDescriptorBase> configurationPropertyDescriptors = new List<NakedConfigurationNodePropertyDescriptorBase>();
				CollectProperties(_primaryInstance, attributes, configurationPropertyDescriptors);
				CollectExtendedProperties(_primaryInstance, attributes, configurationPropertyDescriptors, new Attribute[] { });

				foreach (object unionedInstance in _unionedInstances)
				{
					CollectProperties(unionedInstance, attributes, configurationPropertyDescriptors);
				}

				if (_node is INakedCollectionNode)
				{
					INakedCollectionNode nakedCollectionNode = (INakedCollectionNode)_node;
					foreach (object collectionItem in nakedCollectionNode.Collection)
					{
						// The category built from the item header is appended after the service
						// attributes, so it is the last CategoryAttribute and FindLast-style
						// lookups see it.
						CategoryAttribute attr = new CategoryAttribute(nakedCollectionNode.GetCollectionItemHeader(nakedCollectionNode.Collection, collectionItem));
						CollectProperties(collectionItem, attributes, configurationPropertyDescriptors, new Attribute[] { attr });
					}
				}

				return new PropertyDescriptorCollection(configurationPropertyDescriptors.ToArray());
			}

			private void CollectProperties(object theObject, Attribute[] attributes, List<NakedConfigurationNodePropertyDescriptorBase> properties)
			{
				CollectProperties(theObject, attributes, properties, new Attribute[] { });
			}

			private void CollectProperties(object theObject, Attribute[] attributes, List<NakedConfigurationNodePropertyDescriptorBase> properties, Attribute[] extraAttributes)
			{
				// Passing true for noCustomTypeDesc makes the lookup skip the object's own custom
				// type description and use its reflected properties.
				foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(theObject, attributes, true))
				{
					// The current attributes are copied into an array for the service, and the
					// extra attributes are added to the list it returns.
					ArrayList newPropertyAttributes = new ArrayList(propertyDescriptor.Attributes);
					List<Attribute> propertyAttributes = _propertyAttributeService.GetAttributesForProperty(
						(Attribute[])newPropertyAttributes.ToArray(typeof(Attribute)),
						propertyDescriptor.ComponentType,
						propertyDescriptor.Name);
					propertyAttributes.AddRange(extraAttributes);

					properties.Add(new NakedConfigurationNodePropertyDescriptor(_node, theObject, propertyDescriptor.Name, propertyDescriptor, propertyAttributes));
				}
			}

			/// <summary>
			/// Extender properties are read by reflection: the loop finds
			/// ReflectTypeDescriptionProvider by name in the assembly that defines
			/// PropertyDescriptor, creates it through a non-public constructor and calls its
			/// non-public GetExtendedProperties on the node. Only the first match is used, and
			/// nothing is added if no such type exists.
			/// </summary>
			private void CollectExtendedProperties(object theObject, Attribute[] attributes, List<NakedConfigurationNodePropertyDescriptorBase> properties, Attribute[] extraAttributes)
			{
				Assembly componentModelAssembly = Assembly.GetAssembly(typeof(PropertyDescriptor));
				foreach (Type type in componentModelAssembly.GetTypes())
				{
					if (type.Name == "ReflectTypeDescriptionProvider")
					{
						MethodInfo getExtendedProperties = type.GetMethod("GetExtendedProperties", BindingFlags.NonPublic | BindingFlags.Instance);
						object reflectTypeDescriptionProvider = Activator.CreateInstance(type, true);
						PropertyDescriptorCollection pdc = (PropertyDescriptorCollection)getExtendedProperties.Invoke(reflectTypeDescriptionProvider, new object[] { _node });
						foreach (PropertyDescriptor propertyDescriptor in pdc)
						{
							List<Attribute> propertyAttributes = new List<Attribute>();
							// Only the extender's category is kept, and its display name becomes
							// the property name; the node is both the owner and the object read
							// and written.
							propertyAttributes.Add(new CategoryAttribute(propertyDescriptor.Category));
							properties.Add(new NakedConfigurationNodePropertyDescriptor(_node, _node, propertyDescriptor.DisplayName, propertyDescriptor, propertyAttributes));
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Wraps another object's descriptor so it appears on the node; reads, writes and resets go
		/// to the parent descriptor with the captured object, whatever component the grid passes.
		/// </summary>
		private class NakedConfigurationNodePropertyDescriptor : NakedConfigurationNodePropertyDescriptorBase, IOverriddenPropertyNameProvider
		{
			private PropertyDescriptor _parentDescriptor;
			private object _theObject;
			private ConfigurationNode _node;

			/// <summary>
			/// When the parent is itself one of these descriptors, its stored type
			/// (InternalPropertyType) is used rather than its display type.
			/// </summary>
			public NakedConfigurationNodePropertyDescriptor(ConfigurationNode node, object theObject, string propertyName, PropertyDescriptor parentDescriptor, List<Attribute> attributes)
				: base(propertyName, attributes, node.Site, (parentDescriptor is NakedConfigurationNodePropertyDescriptorBase ? ((NakedConfigurationNodePropertyDescriptorBase)parentDescriptor).InternalPropertyType : parentDescriptor.PropertyType))
			{
				_node = node;
				_theObject = theObject;
				_parentDescriptor = parentDescriptor;
			}

			public override Type ComponentType
			{
				get
				{
					return _parentDescriptor.ComponentType;
				}
			}

			protected override object ActualGetValue(object component)
			{
				return _parentDescriptor.GetValue(_theObject);
			}

			public override bool IsReadOnly
			{
				get
				{
					return _parentDescriptor.IsReadOnly;
				}
			}

			public override void ResetValue(object component)
			{
				_parentDescriptor.ResetValue(_theObject);
			}

			protected override void ActualSetValue(object component, object value)
			{
				_parentDescriptor.SetValue(_theObject, value);
			}

			public override bool ShouldSerializeValue(object component)
			{
				return false;
			}

			#region IOverriddenPropertyNameProvider Members

			/// <summary>
			/// Forwards to the wrapped object when it provides override names; otherwise the name
			/// comes back unchanged.
			/// </summary>
			public string GetOverriddenPropertyName(string propertyName)
			{
				if (_theObject is IOverriddenPropertyNameProvider)
				{
					return ((IOverriddenPropertyNameProvider)_theObject).GetOverriddenPropertyName(propertyName);
				}
				return propertyName;
			}

			public string GetOverriddenPropertyKey(string propertyName)
			{
				if (_theObject is IOverriddenPropertyNameProvider)
				{
					return ((IOverriddenPropertyNameProvider)_theObject).GetOverriddenPropertyKey(propertyName);
				}
				return propertyName;
			}

			#endregion
		}
	}
}
