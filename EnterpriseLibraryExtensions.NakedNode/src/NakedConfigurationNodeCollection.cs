/*
 * Gives a configuration node an ordered list of collection items, numbering each by its position
 * and making the node the item's Owner. Items added and removed through the methods here keep
 * Index equal to their list position. Validation checks keys for repeats, then lets each item
 * validate itself into the same error list. When clearing is allowed, an extra
 * InheritCollectionItems property is joined to the node and edits EmitClear in reverse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public class NakedConfigurationNodeCollection<TConfigurationData, TCollectionItem>
		: NakedConfigurationNode<TConfigurationData>, INakedCollectionNode
		where TConfigurationData : new()
		where TCollectionItem : CollectionItem, new()
	{
		protected bool EmitClear;

		private List<TCollectionItem> _collection = new List<TCollectionItem>();
		private bool CanClear = true;

		public NakedConfigurationNodeCollection() : this(new TConfigurationData(), false)
		{
		}

		public NakedConfigurationNodeCollection(TConfigurationData data, bool emitClear, bool canClear) : this(data, emitClear)
		{
			this.CanClear = canClear;
		}

		public NakedConfigurationNodeCollection(TConfigurationData data, bool emitClear) : base(data)
		{
			this.EmitClear = emitClear;
		}

		public virtual void CopyTo(object target)
		{
		}

		protected override void AddUnionedObjects()
		{
			// With canClear false, no inherit property is shown and EmitClear keeps the value
			// given to the constructor.
			if (CanClear)
			{
				AddUnionedObject("_inherit", new InheritCollectionItemsProperty(this));
			}
		}

		public void AddCollectionItem(TCollectionItem collectionItem)
		{
			// Index is the count before adding, so a new item gets its own position, e.g. the
			// fourth item gets 3.
			collectionItem.Index = this._collection.Count;
			collectionItem.Owner = this;
			this._collection.Add(collectionItem);
		}

		public virtual void AddCollectionItem()
		{
			var item = new TCollectionItem();
			AddCollectionItem(item);
		}

		public void RemoveCollectionItem(object collectionItem)
		{
			_collection.Remove((TCollectionItem)collectionItem);
			// Removing an item shifts later items down, so every index is reassigned; e.g.
			// removing index 1 of three items leaves indexes 0 and 1. A non-TCollectionItem
			// argument throws on the cast.
			foreach (TCollectionItem item in this._collection)
			{
				item.Index = this._collection.IndexOf(item);
			}
		}

		public override void Validate(IList<ValidationError> errors)
		{
			List<string> keys = new List<string>();
			foreach (CollectionItem item in this.Collection)
			{
				// Keys are compared as their KeyString text, so a duplicate is reported once for
				// each repeat after the first occurrence; an item of a type with no key field has
				// an empty KeyString and no key to repeat.
				if (item.KeyString.Length > 0 && keys.Contains(item.KeyString))
				{
					errors.Add(new ValidationError(this, "Collection", string.Format("Duplicate key ({0}).", item.KeyString)));
				}
                keys.Add(item.KeyString);
                // Each item adds its own errors to the shared list, and the contents of that list
                // also decide whether the item's validators run.
                item.Validate(errors);
			}
		}

		public IList Collection
		{
			get
			{
				return this._collection;
			}
		}

		public string GetCollectionItemHeader(IList collection, object collectionItem)
		{
			return string.Format("{0}. {1}", ((TCollectionItem)collectionItem).Index, ((TCollectionItem)collectionItem).GetCategoryCaption());
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			// A throwaway item is built only to learn the configuration element type whose default
			// attributes are applied.
			var item = new TCollectionItem();
			base.InitializeProperties(propertyAttributeService);
			propertyAttributeService.SetDefaultAttributes(item.GetConfigurationType());
		}

		private class InheritCollectionItemsProperty
		{
			private NakedConfigurationNodeCollection<TConfigurationData, TCollectionItem> _collection;
			public InheritCollectionItemsProperty(NakedConfigurationNodeCollection<TConfigurationData, TCollectionItem> collection)
			{
				this._collection = collection;
			}

			[Category("(behaviour)")]
			public bool InheritCollectionItems
			{
				get
				{
					return !_collection.EmitClear;
				}
				set
				{
					_collection.EmitClear = !value;
				}
			}
		}
	}
}
