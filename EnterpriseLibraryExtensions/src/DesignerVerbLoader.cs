using System;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Common;
using System.ComponentModel.Design;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Scans all assemblies in the app domain and loads verb exports
    /// </summary>
    public class DesignerVerbLoader
    {
        /// <summary>
        /// Set only after all assemblies are scanned, so a failing scan can be retried on the next
        /// call.
        /// </summary>
        private static bool DesignVerbsLoaded = false;
        private static object LoadDesignVerbsLock = new object();

        /// <summary>
        /// Loads any exported verbs
        /// </summary>
        public static void DoLoad(IServiceProvider serviceProvider)
        {
            // Ensure only first thread enters and initializes class
            if (!DesignVerbsLoaded)
            {
                lock (LoadDesignVerbsLock)
                {
                    // Double-check locking to ensure that only one thread initializes class
                    if (!DesignVerbsLoaded)
                    {
                        // Without a verb collection the verbs are still created but then thrown
                        // away.
                        IConfigDesignerVerbCollection cdv = (IConfigDesignerVerbCollection)serviceProvider.GetService(typeof(IConfigDesignerVerbCollection));

                        foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            // Each export attribute names a type that needs a public parameterless
                            // constructor; types that are not IConfigDesignerVerb are skipped.
                            foreach (ConfigDesignVerbExportAttribute attrib in asm.GetCustomAttributes(typeof(ConfigDesignVerbExportAttribute), true))
                            {
                                IConfigDesignerVerb verb = Activator.CreateInstance(attrib.ConfigDesignVerb) as IConfigDesignerVerb;
                                if (verb != null && cdv != null)
                                {
                                    cdv.Add(verb);
                                }
                            }
                        }
                        DesignVerbsLoaded = true;
                    }
                }
            }
        }
    }
}
