/*
 * Checks start-up and the ApplicationManager services that depend on the settings. The shared
 * manager must have started without a forced exit and with its controls built. The example
 * program, run under mono as a child process, must open a file passed on its command line. The
 * tests also check application info, window placement, text and image file results, and the event
 * raised when a file is opened. The application-info test sets each changed setting back, because
 * TestSetup.Manager and its Resources are shared; files go into fresh folders from
 * TestSetup.NewFolder.
 */
using System;
using System.Diagnostics;
using System.IO;
using DorriLia;
using NGSolutionGlobals;
using NGValidator;
using Xunit;

namespace DorriLia.Tests
{
    public class StartTests
    {
        [Fact]
        public void InitStartsTheManagersAndPassesTheDriverCheck()
        {
            ApplicationManager manager = TestSetup.Manager;

            Assert.False(TestSetup.ForcedExit);
            Assert.NotNull(manager.RSMControl);
            Assert.NotNull(manager.SPCIControl);
            Assert.Equal(new Version("2.0.0.1"), manager.RSMDriverVersion);
        }

        [Fact]
        public void TheExampleStartsOpensTheFileAndExitsCleanly()
        {
            string file = Path.Combine(TestSetup.NewFolder(), "opened.scncfg");
            File.WriteAllText(file, "<scannerconfig />");
            // Adds the self-hash that opening checks; the expected Success depends on it matching
            // the file's content.
            Validator.AddSelfHash(file);

            // The start puts back a shipped application data file that is missing.
            string shipped = Path.Combine(Paths.ApplicationData.Replace('\\', '/'), "Specifications", "DLP", "DLP_CODEC_DEF_1_0.xml");
            // Deleting the file first means the File.Exists check at the end can only pass if the
            // start restored it.
            File.Delete(shipped);

            // The path is quoted so that a space in the folder name stays one argument; the
            // relative exe name resolves against the output folder set below.
            ProcessStartInfo start = new ProcessStartInfo("mono", "DorriLia.Example.exe \"" + file + "\"");
            start.WorkingDirectory = TestSetup.OutputFolder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process example = Process.Start(start))
            {
                // Reading all output before waiting avoids a deadlock, which happens when the
                // child fills the redirected pipe and blocks before exiting.
                string output = example.StandardOutput.ReadToEnd();
                // 60000 ms is one minute; WaitForExit returns false on timeout, which fails the
                // test instead of hanging it.
                Assert.True(example.WaitForExit(60000));
                Assert.Equal(0, example.ExitCode);
                // The example prints each event as "FileClickedEvent: <path> type <type> <code>",
                // and an exit code of 0 with no ForceExitEvent line marks a clean run.
                Assert.Contains("FileClickedEvent: " + file + " type SCANNER_CONFIG " + GlobalEnumerations.IOReturnCodes.Success, output);
                Assert.DoesNotContain("ForceExitEvent", output);
                Assert.True(File.Exists(shipped));
            }
        }

        [Fact]
        public void ApplicationInfoComesFromTheSettings()
        {
            ApplicationManager manager = TestSetup.Manager;

            Assert.Equal("3.0", manager.GetApplicationVersionNumber());
            Assert.Equal("10.23786", manager.GetApplicationBuildNumber());
            Assert.False(manager.IsBeta());
            // IsBeta reads the type setting at call time, so the change is seen without a reload.
            manager.Resources.SetSettingNode("/appconfig/application/type", "Beta");
            Assert.True(manager.IsBeta());
            manager.Resources.SetSettingNode("/appconfig/application/type", "release");

            // IsFirstRun is expected to report true once and then false, so that call also clears
            // the flag it reads.
            manager.Resources.SetSettingNode("/appconfig/application/firstrun", "true");
            Assert.True(manager.IsFirstRun());
            Assert.False(manager.IsFirstRun());

            Assert.False(manager.IsOEM);
            // Vendor text keeps placeholders such as %smsfilename% unreplaced; an unknown key
            // gives an empty string.
            Assert.Contains("%smsfilename%", manager.GetVendorText("sms-email-body"));
            Assert.Equal("", manager.GetVendorText("no-such-text"));
            Assert.EndsWith("\\Logs\\Log of attached scanners.csv", manager.GetScannerLoggingPath());
            Assert.StartsWith(Paths.ApplicationData, manager.GetScannerLoggingPath());

            bool isRange;
            string first, second;
            manager.GetNetworkPreferences(out isRange, out first, out second);
            Assert.True(isRange);
            Assert.Equal("127.0.0.1", first);
            // The settings are put back before the asserts, so a failing assert cannot leave the
            // network preferences changed; the out values are already captured. With ip-range
            // false, the second address is expected to be ip-address2.
            manager.Resources.SetSettingNode("/appconfig/settings/preference/network/ip-range", "false");
            manager.Resources.SetSettingNode("/appconfig/settings/preference/network/ip-address2", "127.0.0.2");
            manager.GetNetworkPreferences(out isRange, out first, out second);
            manager.Resources.SetSettingNode("/appconfig/settings/preference/network/ip-range", "true");
            manager.Resources.SetSettingNode("/appconfig/settings/preference/network/ip-address2", "127.0.0.1");
            Assert.False(isRange);
            Assert.Equal("127.0.0.2", second);
        }

        [Fact]
        public void WindowPlacementIsKeptForTheNextStart()
        {
            // The checks below imply that 12.5 is the top, 800 the width and 2 the state. A
            // separately built resource object reads them back, so SaveWindowInfo writes the file
            // at once.
            TestSetup.Manager.SaveWindowInfo(12.5, 40, 600, 800, 2);
            ApplicationResource reloaded = (ApplicationResource)Activator.CreateInstance(typeof(ApplicationResource), true);
            Assert.Equal("12.5", reloaded.GetSettingNode("/appconfig/settings/session/window/top"));
            Assert.Equal("800", reloaded.GetSettingNode("/appconfig/settings/session/window/width"));
            Assert.Equal("2", reloaded.GetSettingNode("/appconfig/settings/session/window/state"));
        }

        [Fact]
        public void TextFilesAndImageFilesReportTheirErrors()
        {
            ApplicationManager manager = TestSetup.Manager;
            string folder = TestSetup.NewFolder();
            string file = Path.Combine(folder, "report.txt");

            // The text save returns IOReturnCode_ codes and the delete returns plain codes. A path
            // through a missing folder gives InvalidPath and no folder is created; deleting a file
            // that is already gone gives INVALID_PATH.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.SaveAsTextFile(file, "text"));
            Assert.Equal("text", File.ReadAllText(file));
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath, manager.SaveAsTextFile(Path.Combine(folder, "missing", "report.txt"), "text"));

            Assert.Equal(GlobalEnumerations.IOReturnCodes.WRITE_SUCCESSFUL, manager.DeleteImageFile(file));
            Assert.False(File.Exists(file));
            Assert.Equal(GlobalEnumerations.IOReturnCodes.INVALID_PATH, manager.DeleteImageFile(file));
        }

        [Fact]
        public void OpeningAFileReportsItsTypeAndWhetherItWasChanged()
        {
            ApplicationManager manager = TestSetup.Manager;
            string folder = TestSetup.NewFolder();
            FileClickedEventArgs received = null;
            EventHandler<FileClickedEventArgs> handler = (s, e) => received = e;
            // The handler is removed in finally, so the singleton keeps no handler from this test
            // even when an assert fails.
            NGEvents.GetManager().FileClickedEvent += handler;
            try
            {
                string statistics = Path.Combine(folder, "scanner.scnstc");
                File.WriteAllText(statistics, "<scanner-statistics />" + Environment.NewLine);
                Assert.True(Validator.AddSelfHash(statistics));
                // Each call raises FileClickedEvent with the file's type and the result of opening
                // it, and the handler keeps the latest one.
                manager.CommandLineParameterRecieved(statistics);
                Assert.Equal(GlobalEnumerations.FileTypes.SCANNER_STATS, received.Type);
                Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, received.IOCode);

                // Only the element text is rewritten and whatever AddSelfHash added is kept, so
                // the content no longer matches the hash and the open fails.
                File.WriteAllText(statistics, File.ReadAllText(statistics).Replace("<scanner-statistics />", "<scanner-statistics>1</scanner-statistics>"));
                manager.CommandLineParameterRecieved(statistics);
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed, received.IOCode);

                string plugin = Path.Combine(folder, "scanner.scnplg");
                File.WriteAllText(plugin, "");
                // An empty .scnplg file is reported as a plug-in with WRITE_SUCCESSFUL.
                manager.CommandLineParameterRecieved(plugin);
                Assert.Equal(GlobalEnumerations.FileTypes.PLUGIN, received.Type);
                Assert.Equal(GlobalEnumerations.IOReturnCodes.WRITE_SUCCESSFUL, received.IOCode);

                // A missing .scncfg file is reported as UNKNOWN with InvalidPath, despite its
                // extension.
                manager.CommandLineParameterRecieved(Path.Combine(folder, "missing.scncfg"));
                Assert.Equal(GlobalEnumerations.FileTypes.UNKNOWN, received.Type);
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath, received.IOCode);
            }
            finally
            {
                NGEvents.GetManager().FileClickedEvent -= handler;
            }
        }
    }
}
