// Stand-in for the configuration editor's runtime library (not the library itself): reads a
// configuration file's sections and keeps the read file per path.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class FileConfigurationSource
    {
        private class Implementation
        {
            public System.Configuration.Configuration Configuration;
            public DateTime LastWriteTimeUtc;
            public long Length;
        }

        private static readonly Dictionary<string, Implementation> implementationByPath = new Dictionary<string, Implementation>();
        private static readonly object lockObject = new object();
        private readonly string configurationFilepath;

        public FileConfigurationSource(string configurationFilepath)
        {
            // Unlike Enterprise Library's FileConfigurationSource, which throws
            // FileNotFoundException from its constructor when the file is missing, this stub does
            // not check here that the file exists. A relative path is made full against the
            // current directory.
            this.configurationFilepath = Path.GetFullPath(configurationFilepath);
        }

        public ConfigurationSection GetSection(string sectionName)
        {
            return GetImplementation(configurationFilepath).Configuration.GetSection(sectionName);
        }

        /// <summary>
        /// A kept file is read again once it changed on disk.
        /// </summary>
        private static Implementation GetImplementation(string path)
        {
            lock (lockObject)
            {
                Implementation implementation;
                FileInfo file = new FileInfo(path);
                if (!implementationByPath.TryGetValue(path, out implementation)
                    || (file.Exists && (file.LastWriteTimeUtc != implementation.LastWriteTimeUtc || file.Length != implementation.Length)))
                {
                    implementation = Read(path);
                }
                return implementation;
            }
        }

        private static Implementation Read(string path)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = path;
            FileInfo file = new FileInfo(path);
            Implementation implementation = new Implementation();
            implementation.Configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            implementation.LastWriteTimeUtc = file.Exists ? file.LastWriteTimeUtc : DateTime.MinValue;
            implementation.Length = file.Exists ? file.Length : 0;
            implementationByPath[path] = implementation;
            return implementation;
        }

        /// <summary>
        /// Drops the kept file of that path; when refreshing, reads it again at once.
        /// </summary>
        private static void ResetImplementation(string configurationFilepath, bool refreshing)
        {
            string path = Path.GetFullPath(configurationFilepath);
            lock (lockObject)
            {
                implementationByPath.Remove(path);
                if (refreshing)
                {
                    Read(path);
                }
            }
        }
    }
}
