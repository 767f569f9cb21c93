/*
 * Adds a new child configuration node under a given node inside one UI update batch. It first
 * tries a constructor that takes the stored initial value and falls back to the parameterless one.
 * It then marks the hierarchy dirty and activates the node, and NakedChildNode exposes it.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public class AddNakedNodeCommand : AddChildNodeCommand
	{
		private object _initialValue;
		private Type _childType;
		private ConfigurationNode _childNode;
		public AddNakedNodeCommand(IServiceProvider serviceProvider, Type childType, object initialValue) : base(serviceProvider, childType)
		{
			this._initialValue = initialValue;
			this._childType = childType;
		}

		protected override void ExecuteCore(ConfigurationNode node)
		{
			try
			{
				base.UIService.BeginUpdate();
				this._childNode = null;
				if (_initialValue != null)
				{
					try
					{
						// Any exception from the one-argument constructor is swallowed, which
						// leaves the field null so the parameterless constructor below is used
						// instead.
						this._childNode = Activator.CreateInstance(_childType, new object[] { _initialValue }) as ConfigurationNode;
					}
					catch { }
				}
				if (this._childNode == null) this._childNode = Activator.CreateInstance(_childType) as ConfigurationNode;
				node.AddNode(this._childNode);
				base.UIService.SetUIDirty(node.Hierarchy);
				base.UIService.ActivateNode(this._childNode);
			}
			finally
			{
				base.UIService.EndUpdate();
			}
		}

		public ConfigurationNode NakedChildNode
		{
			get
			{
				return this._childNode;
			}
		}
	}
}
