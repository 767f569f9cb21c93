/*
 * Adds the configuration designer's default commands for PasswordParameterNode, either through
 * Register or through a static helper that builds a registrar around a given service provider.
 */
namespace EnterpriseLibraryExtensions.PasswordParameter
{
    using System;
    using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

    internal class PasswordParameterCommandRegistrar : CommandRegistrar
    {
        public PasswordParameterCommandRegistrar(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public override void Register()
        {
            this.AddDefaultCommands(typeof(PasswordParameterNode));
        }

        /// <summary>
        /// PasswordParameterManager.Register calls this with the designer's provider, so commands
        /// exist before the node is used.
        /// </summary>
        public static void Register(IServiceProvider serviceProvider)
        {
            var registrar = new PasswordParameterCommandRegistrar(serviceProvider);
            registrar.Register();
        }
    }
}
