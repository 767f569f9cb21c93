namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Contract for nodes that need to do something when they are Sited by the HierarchyModelBuilder
    /// </summary>
    /// <remarks>
    /// The model builder creates the node hierarchy by site, thus we provide a hook
    /// to called when a specific object is sited
    /// </remarks>
    public interface ISitedConfigurationNodeSink
    {
        /// <summary>
        /// Called once the model builder has sited this node.
        /// </summary>
        void Sited();
        /// <summary>
        /// The counterpart to Sited, called when the node is no longer sited.
        /// </summary>
        void UnSited();
    }
}
