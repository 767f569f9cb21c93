using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Contract for service to get currently selected node on current host
    /// </summary>
    public interface ICurrentSelectionService
    {
        /// <summary>
        /// Null when nothing is selected or the selection is not a configuration node.
        /// </summary>
        ConfigurationNode CurrentlySelectedNode { get; }
    }
}
