/*
 * Edits a RuleSettingsCollection as a list of RWRuleSettings items, one per health-monitoring
 * rule. The data constructor builds an item from each rule, and Validate adds nothing beyond the
 * base checks. CopyTo clears the target, adds a RuleSettings built from each item in list order
 * and copies EmitClear.
 */
using System;
using System.Collections.Generic;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(RuleSettingsCollectionNode))]
	[Image(typeof(RuleSettingsCollectionNode))]
	public class RuleSettingsCollectionNode : NakedConfigurationNodeCollection<RuleSettingsCollection, RuleSettingsCollectionNode.RWRuleSettings>
	{
		public RuleSettingsCollectionNode()
			: base()
		{ }

		public RuleSettingsCollectionNode(RuleSettingsCollection data)
			: base(data, data.EmitClear)
		{
			// first build up the UI model
			foreach (RuleSettings item in data)
			{
				AddCollectionItem(new RWRuleSettings(item));
			}
		}

		public override void Validate(IList<ValidationError> errors)
		{
			base.Validate(errors);
		}

		public override void CopyTo(object target)
		{
			RuleSettingsCollection rulesettings = target as RuleSettingsCollection;
			// A target of another type is ignored.
			if (rulesettings != null)
			{
				rulesettings.Clear();
				foreach (RWRuleSettings item in Collection)
				{
					rulesettings.Add(item.CreateElement());
				}

				rulesettings.EmitClear = EmitClear;
			}
		}

		public class RWRuleSettings : CollectionItem<RuleSettings>
		{
			public RWRuleSettings()
			{}

			public RWRuleSettings(RuleSettings ruleSettings)
				:base (ruleSettings)
			{}

			public override RuleSettings CreateElement()
			{
				// The eight values go to the RuleSettings constructor in this fixed order.
				// minInstances and maxLimit must unbox as int and minInterval as TimeSpan, so a
				// null or differently typed value in any of them throws.
				return new RuleSettings(
					(string)this["name"],
					(string)this["eventName"],
					(string)this["provider"],
					(string)this["profile"],
					(int)this["minInstances"],
					(int)this["maxLimit"],
					(TimeSpan)this["minInterval"],
					(string)this["custom"]);
			}
		}
	}
}
