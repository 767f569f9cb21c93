/*
 * Designer node that holds the environment nodes and supplies the help text shown for it. It takes
 * its name from resources, and the Name override only adds ReadOnly(true), so the grid does not
 * let users rename it.
 */
using System.ComponentModel;
using EnterpriseLibraryExtensions.EnvironmentalOverrides.Properties;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    [Image( typeof(EnvironmentalOverridesNode))]
    [SelectedImage( typeof(EnvironmentalOverridesNode))]
    [NodeInformation( typeof(EnvironmentalOverridesNode), "EnvironmentInfoHtml", "EnvironmentInfoTitle", typeof(Resources))]
    internal class EnvironmentalOverridesNode : ConfigurationNode
    {
        public EnvironmentalOverridesNode()
        {
            Rename(Resources.EnvironmentalOverridesNode);
        }

        [ReadOnly(true)]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }
    }
}
