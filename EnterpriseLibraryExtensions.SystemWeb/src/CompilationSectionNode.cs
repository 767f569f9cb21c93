/*
 * Wraps a CompilationSection for the designer and changes only command setup, so that the
 * compilers collection gets no registered commands.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(CompilationSectionNode))]
	[Image(typeof(CompilationSectionNode))]
	public class CompilationSectionNode : NakedConfigurationNode<CompilationSection>
	{
		public CompilationSectionNode()
			: this(new CompilationSection())
		{
		}

		public CompilationSectionNode(CompilationSection data)
			: base(data)
		{
		}

		protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
		{
			// CompilerCollection is excluded before the base registration runs.
			commandRegistrar.DisableRegistration(typeof(CompilerCollection));
			base.InitializeCommands(commandRegistrar);
		}
	}
}
