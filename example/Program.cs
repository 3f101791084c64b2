using System;
using System.IO;
using DorriLia;

namespace DorriLia.Example
{
    /// <summary>
    /// The start: it does the part of the missing main window and no more. It gets the manager,
    /// listens for a forced exit and for opened files, starts the manager, hands it every file named
    /// on the command line and cleans up.
    /// </summary>
    public static class Program
    {
        /// <summary>Starts the manager, opens each file named on the command line and cleans up.</summary>
        public static int Main(string[] args)
        {
            ApplicationManager manager = Start();
            foreach (string file in args)
            {
                manager.CommandLineParameterRecieved(Path.GetFullPath(file));
            }
            manager.CleanUp();
            return 0;
        }

        /// <summary>
        /// Gets the manager, attaches the handlers that print what they get, and starts it.
        /// </summary>
        public static ApplicationManager Start()
        {
            CopyApplicationData();

            ApplicationManager manager = ApplicationManager.GetManager();
            manager.ForceExitEvent += (sender, e) => Console.WriteLine("ForceExitEvent");
            NGEvents.GetManager().FileClickedEvent += (sender, e) =>
                Console.WriteLine("FileClickedEvent: " + e.Filename + " type " + e.Type + " " + e.IOCode);

            manager.Init();
            return manager;
        }

        /// <summary>
        /// The installer of the application data is not part of this: the shipped application data
        /// beside the program is copied into Paths.ApplicationData where a file is missing.
        /// </summary>
        public static void CopyApplicationData()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationData");
            string target = Paths.ApplicationData.Replace('\\', Path.DirectorySeparatorChar);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string destination = Path.Combine(target, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar));
                if (!File.Exists(destination))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(file, destination);
                }
            }
        }
    }
}
