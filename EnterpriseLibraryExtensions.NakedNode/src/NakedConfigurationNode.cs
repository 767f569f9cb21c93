/*
 * A designer node that wraps one configuration object, plus optional named extra objects. When the
 * node is sited, subclass hooks first add those named objects. Each extra object's type is then
 * mapped in the node factory to this node's type. Finally, property attributes are set up for the
 * wrapped object's type, and child-node commands are registered for its ConfigurationElement
 * properties. The generic subclass creates a default data object and gives TheObject a typed view.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.NakedNode
{
    [System.ComponentModel.TypeDescriptionProvider(typeof(NakedConfigurationNodeDescriptorProvider))]    
    public class NakedConfigurationNode : ConfigurationNode, ISitedConfigurationNodeSink
    {
        /// <summary>
        /// The data must be non-null, because siting calls GetType on it.
        /// </summary>
        public NakedConfigurationNode(object data)
        {
            _data = data;
        }

        object _data;
        /// <summary>
        /// Named extra objects, filled by subclasses during the AddUnioned hooks.
        /// </summary>
        Dictionary<string, object> _unionedObjects = new Dictionary<string, object>();

        protected void AddUnionedObject(string name, object unionedObject)
        {
            // The first object added under a name wins; later ones under the same name are dropped
            // without notice.
            if (_unionedObjects.ContainsKey(name)) return;
            _unionedObjects.Add(name, unionedObject);
        }

        public object GetUnionedObjectByName(string name)
        {
            // An unknown name gives null.
            if (_unionedObjects.ContainsKey(name)) return _unionedObjects[name];
            return null;
        }

        public object TheObject
        {
            get 
            {
                return _data;
            }
        }

        public object[] UnionedObjects
        {
            get
            {
                // Returns a new array each time, so callers cannot change the dictionary through
                // it; the order follows the dictionary's value enumeration.
                object[] ret = new object[_unionedObjects.Count];
                _unionedObjects.Values.CopyTo(ret, 0);
                return ret;
            }
        }

        protected virtual void InitializeProperties(IPropertyAttributeService propertyAttributeService)
        {
            Type dataType = TheObject.GetType();
            // Registers the default category and visibility attributes for the wrapped object's
            // runtime type.
            propertyAttributeService.SetDefaultAttributes(dataType);
        }

        protected virtual void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
        {
            Type dataType = TheObject.GetType();
            // Passing the instance lets each child command start from the current property value.
            commandRegistrar.RegisterDefaultChildCommands(dataType, TheObject);
        }

        /// <summary>
        /// Hook for subclasses, called first during Sited; empty here.
        /// </summary>
        protected virtual void AddUnionedCollections()
        {

        }

        /// <summary>
        /// Hook for subclasses, called after AddUnionedCollections and before the named objects are
        /// mapped.
        /// </summary>
        protected virtual void AddUnionedObjects()
        {

        }

        /// <summary>
        /// Overridden only to attach ReadOnly, so the grid shows the node name without letting it
        /// be edited.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        #region ISitedConfigurationNodeSink Members

        /// <summary>
        /// The order matters: the named objects must exist before the loop maps their types, and
        /// Site must be set because every service comes from it.
        /// </summary>
        public virtual void Sited()
        {
            AddUnionedCollections();
            AddUnionedObjects();

            foreach (object o in this.UnionedObjects)
            {
                INakedNodeFactory factory = (INakedNodeFactory)base.Site.GetService(typeof(INakedNodeFactory));
                // For example, a named object of type X makes the factory map X to this node's
                // runtime type.
                factory.SetNodeTypeForDataType(o.GetType(), this.GetType());
            }

            InitializeProperties((IPropertyAttributeService)base.Site.GetService(typeof(IPropertyAttributeService)));
            // A new registrar is built from the site for every Sited call.
            InitializeCommands(new NakedNodeCommandRegistrar(base.Site));
        }
        public void UnSited()
        {

        }

        #endregion
    }

    public class NakedConfigurationNode<TConfigurationData> : NakedConfigurationNode where TConfigurationData : new()
    {
        /// <summary>
        /// The new() constraint lets this constructor make a default data object.
        /// </summary>
        public NakedConfigurationNode()
            : this(new TConfigurationData())
        {
        }

        public NakedConfigurationNode(TConfigurationData data)
            : base(data)
        {
        }

        /// <summary>
        /// Hides the untyped base property with a cast to the generic type.
        /// </summary>
        public new TConfigurationData TheObject
        {
            get
            {
                return (TConfigurationData)base.TheObject;
            }
        }
    }
}
