/*
 * Presents an ASP.NET health-monitoring BufferModesCollection as an editable design-time
 * configuration node. The constructor wraps each BufferModeSettings in an RWBufferMode item and
 * keeps the collection's EmitClear flag. CopyTo later rebuilds a target collection from those
 * items through CreateElement. Each item's Validate reports flush intervals left at
 * TimeSpan.MaxValue.
 */
using System.Collections.Generic;
using System.Web.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;
using EnterpriseLibraryExtensions.NakedNode;
using System;
using System.Drawing.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;

namespace EnterpriseLibraryExtensions.SystemWeb
{
    [Image(typeof(BufferModesCollectionNode))]
    [SelectedImage(typeof(BufferModesCollectionNode))]
    public class BufferModesCollectionNode : NakedConfigurationNodeCollection<BufferModesCollection, BufferModesCollectionNode.RWBufferMode>
    {
        public BufferModesCollectionNode() :
            base()
        {
        }

        /// <summary>
        /// data must not be null, because EmitClear is read before the loop runs. The items are
        /// then wrapped in the order data enumerates them.
        /// </summary>
        public BufferModesCollectionNode(BufferModesCollection data) :
            base(data, data.EmitClear)
        {
            foreach (BufferModeSettings bufferMode in data)
            {
                this.AddCollectionItem(new RWBufferMode(bufferMode));
            }
        }
        public override void CopyTo(object target)
        {
            // A target of any other type is ignored and nothing is written.
            BufferModesCollection data = target as BufferModesCollection;
            if (data != null)
            {
                // Clearing first makes the target hold exactly the node's items, in collection
                // order, instead of merging them with existing entries.
                data.Clear();
                foreach (RWBufferMode bufferMode in Collection)
                {
                    data.Add(bufferMode.CreateElement());
                }
                data.EmitClear = this.EmitClear;
            }
        }
        public class RWBufferMode : CollectionItem<BufferModeSettings>
        {
            public RWBufferMode() :
                base()
            {
            }
            public RWBufferMode(BufferModeSettings bufferMode) :
                base(bufferMode)
            {
            }
            public override void Validate(IList<ValidationError> errors)
            {
                base.Validate(errors);
                // An interval equal to TimeSpan.MaxValue adds an error. Each interval is checked
                // on its own, so one item can report two errors.
                if ((TimeSpan)this["regularFlushInterval"] == TimeSpan.MaxValue)
                {
                    errors.Add(new ValidationError(
                        Owner,
                        "Collection",
                        string.Format("Property RegularFlushInterval on '{0}' should be less than Invinitive", GetCategoryCaption())));
                }

                if ((TimeSpan)this["urgentFlushInterval"] == TimeSpan.MaxValue)
                {
                    errors.Add(new ValidationError(
                        Owner,
                        "Collection",
                        string.Format("Property UrgentFlushInterval on '{0}' should be less than Invinitive", GetCategoryCaption())));
                }
            }
            public override BufferModeSettings CreateElement()
            {
                // The arguments follow the BufferModeSettings constructor order: name, max buffer
                // size, max flush size, urgent threshold, regular interval, urgent interval and
                // max threads. Each cast throws if its property holds another type.
                return new BufferModeSettings(
                    (string)this["name"],
                    (int)this["maxBufferSize"],
                    (int)this["maxFlushSize"],
                    (int)this["urgentFlushThreshold"],
                    (TimeSpan)this["regularFlushInterval"],
                    (TimeSpan)this["urgentFlushInterval"],
                    (int)this["maxBufferThreads"]);
            }
        }
    }
}
