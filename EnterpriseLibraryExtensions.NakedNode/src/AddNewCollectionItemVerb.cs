/*
 * Supplies designer verbs for nodes that wrap a collection: one add verb, plus one remove verb for
 * each item in the collection at the moment the list is built. Each verb sits in a small container
 * whose handler holds the collection, and the item for removals. After changing the collection,
 * the handler refreshes the property grid. The verb list is rebuilt on every call, so removed or
 * added items show up in the next list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.Windows.Forms;

[assembly: EnterpriseLibraryExtensions.ConfigDesignVerbExport(typeof(EnterpriseLibraryExtensions.NakedNode.AddNewCollectionItemVerb))]

namespace EnterpriseLibraryExtensions.NakedNode
{
    public class AddNewCollectionItemVerb : IConfigDesignerVerb
    {
        /// <summary>
        /// Any node that is not both a NakedConfigurationNode and an INakedCollectionNode gets an
        /// empty list.
        /// </summary>
        public List<DesignerVerb> VerbsForConfigurationNode(ConfigurationNode node)
        {
            List<DesignerVerb> ret = new List<DesignerVerb>();

            if(node is NakedConfigurationNode)
            {
                NakedConfigurationNode nakedNode = (NakedConfigurationNode)node;
                
                if(nakedNode is INakedCollectionNode)
                {
                    // The node must already be sited, since its Site supplies the IUIService
                    // handed to every verb.
                    ret.Add(new AddCollectionItemVerbContainer((IUIService)node.Site.GetService(typeof(IUIService)), (INakedCollectionNode)nakedNode).TheVerb);
                    // For example, a collection holding three items yields four verbs: one add and
                    // three removes.
                    foreach (object o in ((INakedCollectionNode)nakedNode).Collection)
                    {
                        ret.Add(new RemoveCollectionItemVerbContainer((IUIService)node.Site.GetService(typeof(IUIService)), (INakedCollectionNode)nakedNode, o).TheVerb);
                    }
                }

            }
            return ret;
        }

        /// <summary>
        /// Binds one collection item to its verb, so the handler knows which item to remove when
        /// the verb is chosen.
        /// </summary>
        class RemoveCollectionItemVerbContainer
        {
            IUIService _uiService;
            INakedCollectionNode _collection;
            object _collectionItem;
            DesignerVerb _verb;

            public RemoveCollectionItemVerbContainer(IUIService uiService, INakedCollectionNode collection, object element)
            {
                _collectionItem = element;
                _uiService = uiService;
                _collection = collection;
                // The label text comes from the collection's own header for this element, such as
                // "Remove " followed by that header.
                _verb = new DesignerVerb(String.Format("Remove {0}", collection.GetCollectionItemHeader(collection.Collection, element)), new EventHandler(DoExecute));
            }

            public DesignerVerb TheVerb
            {
                get
                {
                    return _verb;
                }
            }

            /// <summary>
            /// Removes the captured item and then redraws the grid; a verb for an item that was
            /// already removed still calls RemoveCollectionItem with it.
            /// </summary>
            void DoExecute(object sender, EventArgs e)
            {
                _collection.RemoveCollectionItem(_collectionItem);
                _uiService.RefreshPropertyGrid();
            }
        }

        class AddCollectionItemVerbContainer
        {
            IUIService _uiService;
            INakedCollectionNode _collection;
            DesignerVerb _verb;

            public AddCollectionItemVerbContainer(IUIService uiService, INakedCollectionNode collection)
            {
                _uiService = uiService;
                _collection = collection;
                // The format argument is fixed, so the label always reads "Add new Item".
                _verb = new DesignerVerb(String.Format("Add new {0}", "Item"), new EventHandler(DoExecute));
            }

            public DesignerVerb TheVerb
            {
                get
                {
                    return _verb;
                }
            }

            /// <summary>
            /// The collection decides what new item to create; this handler only asks for one and
            /// refreshes the grid.
            /// </summary>
            void DoExecute(object sender, EventArgs e)
            {
                _collection.AddCollectionItem();
                _uiService.RefreshPropertyGrid();
            }
        }
    }
}
