/*
 * Registers the designer commands for the protection node: an add command under the application
 * node that allows a single ProtectionNode child, plus the default node commands.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.Protection 
{
	internal class ProtectionCommandRegistrar : CommandRegistrar
	{
		public ProtectionCommandRegistrar(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		public override void Register()
		{
			this.AddSingleChildNodeCommand(Properties.Resources.AddProtector, Properties.Resources.AddProtectorLong, typeof(ProtectionNode), typeof(ConfigurationApplicationNode));
			this.AddDefaultCommands(typeof(ProtectionNode));
		}

		/// <summary>
		/// Static entry point called from the design manager's Register.
		/// </summary>
		public static void Register(IServiceProvider serviceProvider)
		{
			new ProtectionCommandRegistrar(serviceProvider).Register();
		}
	}
}
