using System.ComponentModel.Design;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Contract for a host service that has methods to determine current Host
    /// </summary>
    public interface IHostService
    {
        /// <summary>
        /// Fixed for the life of the process.
        /// </summary>
        Host CurrentHost { get; }
    }
}
