/*
 * Edits a CodeSubDirectoriesCollection as a list of RWCodeSubDirectory items, each holding one
 * directory name. The data constructor builds one item per entry. CopyTo clears the target
 * collection, adds an element built from each item in list order and copies the EmitClear flag
 * across.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(CodeSubDirectoriesCollectionNode))]
	[Image(typeof(CodeSubDirectoriesCollectionNode))]
	public class CodeSubDirectoriesCollectionNode : NakedConfigurationNodeCollection<CodeSubDirectoriesCollection, CodeSubDirectoriesCollectionNode.RWCodeSubDirectory>
	{
		public CodeSubDirectoriesCollectionNode()
			: base()
		{ }

		public CodeSubDirectoriesCollectionNode(CodeSubDirectoriesCollection data)
			: base(data, data.EmitClear)
		{
			// first build up the UI model
			foreach (CodeSubDirectory item in data)
			{
				AddCollectionItem(new RWCodeSubDirectory(item));
			}
		}

		public override void CopyTo(object target)
		{
			// A target of any other type is left untouched.
			CodeSubDirectoriesCollection codesubdirs = target as CodeSubDirectoriesCollection;
			if (codesubdirs != null)
			{
				codesubdirs.Clear();
				foreach (RWCodeSubDirectory item in Collection)
				{
					codesubdirs.Add(item.CreateElement());
				}

				codesubdirs.EmitClear = EmitClear;
			}
		}

		public class RWCodeSubDirectory : CollectionItem<CodeSubDirectory>
		{
			public RWCodeSubDirectory()
			{}

			public RWCodeSubDirectory(CodeSubDirectory subDirectory)
				:base (subDirectory)
			{}

			public override CodeSubDirectory CreateElement()
			{
				// Only the "directoryName" value is read back; a non-string value there would
				// throw InvalidCastException at the cast.
				return new CodeSubDirectory((string)this["directoryName"]);
			}
		}
	}
}
