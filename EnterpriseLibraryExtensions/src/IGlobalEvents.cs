using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Abstracts away a service to allow access to events from multiple objects
    /// </summary>
    /// <remarks>
    /// Use of this service allows a single object to access events for all nodes and hierarchies,
    /// which might affect objects that are unaware of the changes.  For instance with the ExtenderStorageService,
    /// when properties are loaded as extended properties, if the node isn't actually added to
    /// the hierarchy yet, this object needs to listen to events in order to establish if the node is valid.
    /// </remarks>
    public interface IGlobalEvents
    {
        /// <summary>
        /// Raised for nodes of every hierarchy; handlers filter by node.Hierarchy themselves.
        /// </summary>
        event EventHandler<ConfigurationNodeChangedEventArgs> NodeAdded;
        /// <summary>
        /// Raised when a hierarchy is saved.
        /// </summary>
        event EventHandler<HierarchySavedEventArgs> HierarchySaved;
    }
}
