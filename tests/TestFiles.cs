using System;
using System.IO;

namespace EnterpriseLibraryExtensions.Tests
{
    /// <summary>
    /// Writes a .config file of the test's own into a fresh folder.
    /// </summary>
    internal static class TestFiles
    {
        public static string WriteConfig(string body)
        {
            string folder = Path.Combine(Path.GetTempPath(), "EnterpriseLibraryExtensions.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "app.config");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n" + body + "\n</configuration>\n");
            return path;
        }
    }
}
