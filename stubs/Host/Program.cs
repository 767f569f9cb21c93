// Stand-in for the configuration editor's host program (not the editor itself): the start.
using System;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;

namespace Host
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Host.exe <file.config>");
                return 2;
            }
            EditorHost host = new EditorHost();
            host.Open(args[0]);
            Application.Run(host.Window);
            return 0;
        }
    }
}
