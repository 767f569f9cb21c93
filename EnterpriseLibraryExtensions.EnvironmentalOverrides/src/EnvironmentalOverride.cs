/*
 * Shows another configuration node's editable properties as a separate set of per-environment
 * values, so the grid can edit them without changing the node. Through ICustomTypeDescriptor it
 * reports the node's own descriptors, filtered by SanitizePropertiesToCopy and wrapped in
 * PropertyDescriptorWrapper. Edits made through a wrapper go into _copiedProperties, keyed by the
 * property key; that table and the mode flag are what gets serialized. At save time,
 * SetOverriddenValueWithBackup writes the overridden values into the node after keeping its
 * current values in _backupValue, and SetBackupBack must follow to restore them. The nested
 * converter shows an instance as one of two captions and switches between override and no-override
 * modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    [TypeConverter(typeof(EnvironmentalOverride.EnvironmentalOverrideTypeConverter))]
    [Serializable]
    public class EnvironmentalOverride : ICustomTypeDescriptor, ISerializable
    {
        public class EnvironmentalOverrideTypeConverter : ExpandableObjectConverter
        {
            /// <summary>
            /// Both captions serve as the display text of the two standard values. ConvertFrom
            /// recognises only the first one, using a case-sensitive String.Compare.
            /// </summary>
            private const string OverridePropertiesCaption = "Override properties";
            private const string ParentPropertiesCaption = "Dont override properties";

            /// <summary>
            /// Standard values that are supported and exclusive make the grid offer a drop-down
            /// limited to the two instances from GetStandardValues.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return true;
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return true;
            }

            /// <summary>
            /// Ignores destinationType. An instance without override mode, null, or any other
            /// object all show the no-override caption.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                var @override = value as EnvironmentalOverride;
                if (@override != null)
                    return (@override.UseParentProperties) ? ParentPropertiesCaption : OverridePropertiesCaption;
                return ParentPropertiesCaption;
            }

            /// <summary>
            /// Any text other than the override caption, null included, gives a no-override
            /// instance. Either way the result is a new instance on the existing value's node, so
            /// values copied earlier are not carried over. If the property holds no
            /// EnvironmentalOverride, the result is null.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                var existingValue = context.PropertyDescriptor.GetValue(context.Instance) as EnvironmentalOverride;
                if (existingValue != null)
                {
                    if (value != null && String.Compare(value.ToString(), OverridePropertiesCaption) == 0)
                        return new EnvironmentalOverride(existingValue.ParentNode, false);
                    return new EnvironmentalOverride(existingValue.ParentNode, true);
                }
                return null;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                var existingValue = context.PropertyDescriptor.GetValue(context.Instance) as EnvironmentalOverride;
                // No-override comes first and override second; ConvertTo turns them into the two
                // captions.
                return new StandardValuesCollection(new[] { new EnvironmentalOverride(existingValue.ParentNode, true), new EnvironmentalOverride(existingValue.ParentNode, false) });
            }
        }

        /// <summary>
        /// Describes one property of the wrapped node but sends reads and writes to the owning
        /// EnvironmentalOverride instead of the node. It can later push the overridden value into
        /// the node and then restore the node's value.
        /// </summary>
        public class PropertyDescriptorWrapper : PropertyDescriptor
        {
            private readonly PropertyDescriptor _parentDescriptor;
            private readonly bool _isReadonly;
            private readonly EnvironmentalOverride _override;
            private readonly string _overrideName;
            private readonly List<Attribute> validationAttributes = new List<Attribute>();
            /// <summary>
            /// A sentinel distinct from null, so an override whose value is null can be told apart
            /// from no override at all. GetBackupValue also returns it when no backup is held.
            /// </summary>
            internal static readonly object NoValuePlaceholder = new object();
            /// <summary>
            /// Marks whether this wrapper's property has been overridden. GetProperties builds new
            /// wrappers on every call, so WrapProperties sets this again from _copiedProperties
            /// each time.
            /// </summary>
            private object newValue = NoValuePlaceholder;

            public PropertyDescriptorWrapper(EnvironmentalOverride @override, string overrideName, PropertyDescriptor parentDescriptor)
                : base(parentDescriptor)
            {
                _parentDescriptor = parentDescriptor;
                // The mode is fixed when the wrapper is built; a change of mode comes through a
                // new EnvironmentalOverride and new wrappers.
                _isReadonly = @override.UseParentProperties;
                _override = @override;
                _overrideName = overrideName;
            }

            /// <summary>
            /// The node's current value is stored as a backup before the overridden value is
            /// written. SetBackupBack restores it after the environment file is written. A value
            /// equal to the node's is not set, as a node may refuse the value it holds.
            /// </summary>
            public void SetNewValueAndBackupOld(object component)
            {
                // The static object.Equals is used, so a null override against a null node value
                // also counts as equal and nothing is written.
                if (newValue != NoValuePlaceholder && !Equals(newValue, _parentDescriptor.GetValue(component)))
                {
                    _override.SetBackupValue(Key, _parentDescriptor.GetValue(component));
                    _parentDescriptor.SetValue(component, newValue);
                }    
            }

            /// <summary>
            /// The node property's own UI editor, or failing that the base one, is wrapped in
            /// WrappedEditor. Requests for other editor types go to the base.
            /// </summary>
            public override object GetEditor(Type editorBaseType)
            {
                if (editorBaseType == typeof (UITypeEditor))
                {
                    var editor = _parentDescriptor.GetEditor(editorBaseType) as UITypeEditor;
                    if(editor == null)
                        editor = base.GetEditor(editorBaseType) as UITypeEditor;
                    if (editor != null)
                        return new WrappedEditor(editor);
                }

                return base.GetEditor(editorBaseType);
            }

            public override AttributeCollection Attributes
            {
                get 
                {
                    // In no-override mode the grid receives none of the node property's
                    // attributes.
                    if (_isReadonly )
                        return new AttributeCollection(new Attribute[] {});
                    return base.Attributes;
                }
            }

            public void SetBackupBack(object component)
            {
                // The backup is kept on the EnvironmentalOverride rather than on the wrapper,
                // because the wrappers used here are a different set from those that made the
                // backup. Resetting it to the placeholder makes a second call do nothing.
                if (_override.GetBackupValue(Key) != NoValuePlaceholder)
                {
                    _parentDescriptor.SetValue(component, _override.GetBackupValue(Key));
                    _override.SetBackupValue(Key, NoValuePlaceholder);    
                }
            }

            public override bool CanResetValue(object component)
            {
                return _parentDescriptor.CanResetValue(component);
            }

            public override object GetValue(object component)
            {
                // The overridden value is read from _copiedProperties by Key, so that table stays
                // the one source of overridden values.
                if (newValue != NoValuePlaceholder)
                    return _override.GetOverriddenValue(Key);
                return _parentDescriptor.GetValue(component);
            }

            public override void ResetValue(object component)
            {
                // Only the table entry is removed; the node is not touched, and GetValue shows the
                // node's value again. In override mode, the next rebuild copies the node's current
                // value back in.
                newValue = NoValuePlaceholder;
                _override._copiedProperties.Remove(Key);
            }

            public override void SetValue(object component, object value)
            {
                // Writes only to the override table, never to the node; the node changes only in
                // SetNewValueAndBackupOld.
                _override.SetOverriddenValue(Key, value);
                newValue = value;
            }

            public override bool ShouldSerializeValue(object component)
            {
                return _parentDescriptor.ShouldSerializeValue(component);
            }

            public override Type ComponentType
            {
                get { return _parentDescriptor.ComponentType; }
            }

            public override bool IsReadOnly
            {
                // Read-only in no-override mode, or when the node's own property is read-only.
                get { return _isReadonly || _parentDescriptor.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return _parentDescriptor.PropertyType; }
            }

            public string Key
            {
                // The key used in _copiedProperties and _backupValue. A descriptor that implements
                // IOverriddenPropertyNameProvider supplies it; otherwise it is the property name.
                get
                {
                    if (_parentDescriptor is IOverriddenPropertyNameProvider)
                        return ((IOverriddenPropertyNameProvider) _parentDescriptor).GetOverriddenPropertyKey(Name);
                    return Name;
                }
            }

            public override string DisplayName
            {
                get
                {
                    if (_parentDescriptor is IOverriddenPropertyNameProvider)
                        return ((IOverriddenPropertyNameProvider) _parentDescriptor).GetOverriddenPropertyName(Name);
                    return Name;
                }
            }

            public override TypeConverter Converter
            {
                get { return _parentDescriptor.Converter; }
            }

            public override string Category
            {
                get { return _parentDescriptor.Category; }
            }

            public override string Description
            {
                get { return _parentDescriptor.Description; }
            }
        }

        private PropertyDescriptorCollection _properties;
        /// <summary>
        /// The node whose properties are described and written. It is null for Default and after
        /// deserialization until SetObjectToCopy is called.
        /// </summary>
        private ConfigurationNode _parentNode;
        /// <summary>
        /// Node values saved while overrides are applied, keyed like _copiedProperties. This table
        /// is not serialized.
        /// </summary>
        private readonly Hashtable _backupValue = new Hashtable();
        private Hashtable _copiedProperties = new Hashtable();
        /// <summary>
        /// Defaults to true, so an instance built without arguments is in no-override mode.
        /// </summary>
        private readonly bool _useParentProperties = true;

        public EnvironmentalOverride()
        {
        }

        /// <summary>
        /// Restores only the mode and the table. A node must be bound with SetObjectToCopy before
        /// use, as GetOverrides and the manager's save step do.
        /// </summary>
        public EnvironmentalOverride(SerializationInfo info, StreamingContext context)
        {
            _useParentProperties = info.GetBoolean("_useParentProperties");
            _copiedProperties = (Hashtable) info.GetValue("_copiedProperties", typeof (Hashtable));
        }

        public EnvironmentalOverride(ConfigurationNode parentNode, bool useParentProperties)
        {
            _parentNode = parentNode;
            _useParentProperties = useParentProperties;
        }

        public object GetBackupValue(string key)
        {
            if (_backupValue.ContainsKey(key))
                return _backupValue[key];
            return PropertyDescriptorWrapper.NoValuePlaceholder;
        }

        public void SetBackupValue(string key, object backup)
        {
            _backupValue[key] = backup;
        }

        public void SetObjectToCopy(ConfigurationNode parentNode)
        {
            _parentNode = parentNode;
        }

        public bool UseParentProperties
        {
            get { return _useParentProperties; }
        }

        public ConfigurationNode ParentNode
        {
            get { return _parentNode; }
        }

        public static EnvironmentalOverride Default
        {
            get
            {
                // A new instance on every read, so binding it to a node in GetOverrides affects no
                // other caller.
                return new EnvironmentalOverride(null, true);
            }
        }

        private object GetOverriddenValue(string propertyName)
        {
            return _copiedProperties[propertyName];
        }

        private void SetOverriddenValue(string propertyName, object value)
        {
            _copiedProperties[propertyName] = value;
        }

        /// <summary>
        /// Needs a node to be bound first, and must be followed by SetBackupBack or the node keeps
        /// the environment's values.
        /// </summary>
        public void SetOverriddenValueWithBackup()
        {
            foreach (PropertyDescriptorWrapper property in GetProperties())
            {
                property.SetNewValueAndBackupOld(_parentNode);
            }
        }

        internal void SetBackupBack()
        {
            foreach (PropertyDescriptorWrapper property in GetProperties())
            {
                property.SetBackupBack(_parentNode);    
            }
        }

        /// <summary>
        /// This and the members below report the wrapped node's own metadata. The true argument
        /// tells TypeDescriptor to ignore custom type descriptors.
        /// </summary>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(_parentNode, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(_parentNode, attributes, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(_parentNode, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(_parentNode, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The grid treats the node as the component; the wrappers then send its edits to the
            // override table.
            return _parentNode;
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(_parentNode, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The descriptors are rebuilt on every call. SetOverriddenValueWithBackup and
            // SetBackupBack call this, so each one works on its own freshly built set of wrappers.
            var parentProperties = TypeDescriptor.GetProperties(_parentNode, true);
            // Filtering happens before wrapping, so excluded properties get no wrapper and never
            // appear in the grid.
            var newProperties = SanitizePropertiesToCopy(_parentNode, parentProperties);
            _properties = WrapProperties(newProperties);
            return _properties;
            
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(new Attribute[] {});
        }

        private PropertyDescriptorCollection WrapProperties(PropertyDescriptorCollection propertiesToOverride)
        {
            var properties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in propertiesToOverride)
            {
                PropertyDescriptorWrapper wrapper = new PropertyDescriptorWrapper(this, property.DisplayName, property);
                // The starting value is chosen in order. A stored copy wins first. Failing that,
                // override mode seeds the node's current value, so every property starts
                // overridden. In no-override mode the wrapper stays unset and reads through to the
                // node. For example, with a node Timeout of 30, override mode and an empty table,
                // the table gets Timeout=30. If the node later changes to 60, the environment file
                // still gets 30.
                if (_copiedProperties != null && _copiedProperties.ContainsKey(wrapper.Key))
                    wrapper.SetValue(_parentNode, _copiedProperties[wrapper.Key]);
                else if (!_useParentProperties)
                    wrapper.SetValue(_parentNode, property.GetValue(_parentNode));
                properties.Add(wrapper);            
            }
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        private static PropertyDescriptorCollection SanitizePropertiesToCopy(object o, PropertyDescriptorCollection collectedProperties)
        {
            var sanitized = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in collectedProperties)
            {
                // Keeps only properties that can be overridden as single values. It drops nested
                // overrides, Name, hidden properties, properties marked
                // EnvironmentalOverrideProperty(false), properties edited with ReferenceEditor,
                // and properties whose converter exposes sub-properties.
                if (property.PropertyType != typeof(EnvironmentalOverride)
                    && property.Name != "Name"
                    && property.IsBrowsable
                    && property.Attributes.Contains(new EnvironmentalOverridePropertyAttribute(false)) == false)
                {
                    var component = property.GetValue(o);
                    // When the descriptor has no converter, one is taken from the current value's
                    // type. A null value leaves no converter, and the property is kept.
                    TypeConverter converter = property.Converter ?? ((component != null) ? TypeDescriptor.GetConverter(component) : null);
                    var editor = property.GetEditor(typeof (UITypeEditor));
                    if (editor == null || editor.GetType() != typeof(ReferenceEditor))
                    {
                        if(converter == null || !converter.GetPropertiesSupported())
                            sanitized.Add(property);
                    }
                }
            }
            return new PropertyDescriptorCollection(sanitized.ToArray());
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(_parentNode, editorBaseType, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(_parentNode, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(_parentNode, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(_parentNode, true);
        }

        /// <summary>
        /// The bound node and the backups are not written; only the mode and the copied values are.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_useParentProperties", _useParentProperties);
            info.AddValue("_copiedProperties", _copiedProperties);
        }

    }
}
