/*
 * Contract for a configuration node holding an editable item list, whose items the type descriptor
 * shows under per-item headers.
 */
using System.Collections;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public interface INakedCollectionNode
	{
		void AddCollectionItem();
		void RemoveCollectionItem(object collectionItem);

		IList Collection { get; }
		string GetCollectionItemHeader(IList collection, object collectionItem);
		void CopyTo(object collection);
	}
}
