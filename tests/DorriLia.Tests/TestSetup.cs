using System;
using System.IO;
using DorriLia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorriLia.Tests
{
    /// <summary>
    /// Brings the manager up the way the example start does: the shipped application data is copied
    /// into Paths.ApplicationData where a file is missing, then GetManager() and Init() run once.
    /// </summary>
    public static class TestSetup
    {
        static ApplicationManager _Manager;

        public static string OutputFolder
        {
            get { return Path.GetDirectoryName(typeof(TestSetup).Assembly.Location); }
        }

        public static void CopyApplicationData()
        {
            string source = Path.Combine(OutputFolder, "ApplicationData");
            string target = Paths.ApplicationData.Replace('\\', Path.DirectorySeparatorChar);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string destination = Path.Combine(target, file.Substring(source.Length + 1));
                if (!File.Exists(destination))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(file, destination);
                }
            }
        }

        /// <summary>
        /// The settings as ApplicationManager's constructor joins them (preferences initialised),
        /// without starting the manager.
        /// </summary>
        public static ApplicationResource Resources
        {
            get
            {
                CopyApplicationData();
                return ApplicationManager.GetManager().Resources;
            }
        }

        public static ApplicationManager Manager
        {
            get
            {
                if (_Manager == null)
                {
                    CopyApplicationData();
                    _Manager = ApplicationManager.GetManager();
                    _Manager.Init();
                }
                return _Manager;
            }
        }

        /// <summary>A new empty folder under the system temp folder.</summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dorrilia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
