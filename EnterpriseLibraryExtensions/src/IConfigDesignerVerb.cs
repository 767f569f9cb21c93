using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.ComponentModel.Design;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Contract for a designer verb that yields verb actions from a configuration node
    /// </summary>
    public interface IConfigDesignerVerb
    {
        /// <summary>
        /// For each node yields prescribed designer verbs 
        /// </summary>
        /// <returns>List of verbs to add to node</returns>
        List<DesignerVerb> VerbsForConfigurationNode(ConfigurationNode node);
    }

    /// <summary>
    /// Contract for a collection of designer verbs
    /// </summary>
    public interface IConfigDesignerVerbCollection
    {
        /// <summary>
        /// Verbs added here are the ones DesignerVerbLoader finds in loaded assemblies.
        /// </summary>
        void Add(IConfigDesignerVerb verb);
        void Remove(IConfigDesignerVerb verb);
    }

}
