using System;
using System.IO;
using DorriLia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorriLia.Tests
{
    /// <summary>
    /// Brings the manager up once, through the example start.
    /// </summary>
    public static class TestSetup
    {
        static ApplicationManager _Manager;

        public static string OutputFolder
        {
            get { return Path.GetDirectoryName(typeof(TestSetup).Assembly.Location); }
        }

        /// <summary>
        /// The settings as ApplicationManager's constructor joins them (preferences initialised),
        /// without starting the manager.
        /// </summary>
        public static ApplicationResource Resources
        {
            get
            {
                DorriLia.Example.Program.CopyApplicationData();
                return ApplicationManager.GetManager().Resources;
            }
        }

        /// <summary>True when the manager raised ForceExitEvent.</summary>
        public static bool ForcedExit { get; private set; }

        public static ApplicationManager Manager
        {
            get
            {
                if (_Manager == null)
                {
                    DorriLia.Example.Program.CopyApplicationData();
                    ApplicationManager.GetManager().ForceExitEvent += (sender, e) => ForcedExit = true;
                    _Manager = DorriLia.Example.Program.Start();
                }
                return _Manager;
            }
        }

        /// <summary>
        /// A new empty folder beside the tests, outside the temp folder (files in temp folders are not
        /// kept in the recent-file list).
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(OutputFolder, "work", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
