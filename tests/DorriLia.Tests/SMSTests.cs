/*
 * Tests exercise ApplicationManager's SMS package handling end to end. A package is built with
 * GetSMSPackage() and given rules through AddNewRule, then written with SaveSMSPackage and read
 * back with GetSMSPackage(path, flag). Staging packages come from GetSFDPackage and are written to
 * a drive folder with SaveSFDPackage. Each test uses the shared TestSetup.Manager and writes only
 * into fresh folders from TestSetup.NewFolder, and a rule's plug-in is first placed in the
 * repository through TestPlugins.Import. WriteStagingConfig produces the staging configuration
 * files that the last tests open, list as a folder tree and pass as a command-line argument.
 */
using System;
using System.IO;
using System.Linq;
using DorriLia;
using NGSMSPackage;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// SMS packages (.smspkg) and staging flash drives.
    /// </summary>
    public class SMSTests
    {
        /// <summary>
        /// A full round trip: each field set here is compared after reopening, so a field that the
        /// save or the load skips fails one of the asserts below.
        /// </summary>
        [Fact]
        public void SavedPackageReopensWithItsNameVersionNotesAndRules()
        {
            ApplicationManager manager = TestSetup.Manager;
            SMSPackage package = manager.GetSMSPackage();
            Assert.Equal(GlobalEnumerations.SMSPackageStates.Valid, package.Status);
            package.Name = "Pkg " + Guid.NewGuid().ToString("N");
            package.Version = "2.5";
            package.Notes = "line one\nline two";
            SMSRule rule;
            package.AddNewRule(out rule);
            rule.DeviceName = "Front desk";
            rule.EventOnDateTime = true;
            rule.OnDateTimeComplete = new DateTime(2030, 1, 2, 3, 4, 5);
            // The reopened rule is compared on Value only, so "weekly" is what must come back.
            rule.RecurrentPattern = new ParameterValue("Weekly", "weekly");
            rule.EnableConfigureScanner = true;
            rule.ConfigFileSource = Path.Combine(TestSetup.NewFolder(), "front.scncfg");
            // The configuration file must exist before saving; after reopening, its text is
            // compared rather than its path.
            File.WriteAllText(rule.ConfigFileSource, "front desk configuration");
            string unlisted = Path.Combine(TestSetup.NewFolder(), "unlisted.smspkg");
            string file = Path.Combine(TestSetup.NewFolder(), "saved.smspkg");

            // The same package is saved twice: with false the file stays out of the recent-file
            // list, with true it is added under the package name, as the next two asserts check.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(package, unlisted, false));
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(package, file, true));
            Assert.DoesNotContain(manager.GetRecentFileList().Values, f => f.FilenameWithPath == unlisted);
            Assert.Contains(manager.GetRecentFileList().Values, f => f.FilenameWithPath == file && f.Name == package.Name);

            SMSPackage reopened = manager.GetSMSPackage(file, false);
            Assert.Equal(GlobalEnumerations.SMSPackageStates.Valid, reopened.Status);
            Assert.Equal(package.Name, reopened.Name);
            Assert.Equal("2.5", reopened.Version);
            Assert.Equal(package.Notes, reopened.Notes);
            SMSRule read = Assert.Single(reopened.Rules);
            Assert.Equal("Front desk", read.DeviceName);
            Assert.True(read.EventOnDateTime);
            Assert.Equal(rule.OnDateTimeComplete, read.OnDateTimeComplete);
            Assert.Equal("weekly", read.RecurrentPattern.Value);
            // ConfigFileSource of the reopened rule need not equal the path set above, so the
            // check reads the file's contents instead.
            Assert.Equal("front desk configuration", File.ReadAllText(read.ConfigFileSource));
            // A package that has just been loaded counts as saved, with no pending changes.
            Assert.True(reopened.GlobalData.IsSaved);
        }
    
        [Fact]
        public void PackageWithoutRulesGetsOneWhenOpened()
        {
            ApplicationManager manager = TestSetup.Manager;
            string file = Path.Combine(TestSetup.NewFolder(), "empty.smspkg");
            // The package is saved without any call to AddNewRule; loading it still yields exactly
            // one rule, whereas the unreadable file in the next test is left with none.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(manager.GetSMSPackage(), file, false));

            Assert.Single(manager.GetSMSPackage(file, false).Rules);
        }

        [Fact]
        public void UnreadablePackageFileGivesPathError()
        {
            string file = Path.Combine(TestSetup.NewFolder(), "broken.smspkg");
            File.WriteAllText(file, "not a package");

            // Text that is not a package yields a package object, not an exception, marked
            // PATH_ERROR and with an empty rule list.
            SMSPackage package = TestSetup.Manager.GetSMSPackage(file, true);

            Assert.Equal(GlobalEnumerations.SMSPackageStates.PATH_ERROR, package.Status);
            Assert.Empty(package.Rules);
        }

        [Fact]
        public void PackageSavedToMissingFolderGivesInvalidPath()
        {
            ApplicationManager manager = TestSetup.Manager;
            // The "missing" subfolder is never created, and the save does not create it, so
            // SaveSMSPackage reports INVALID_PATH.
            string file = Path.Combine(TestSetup.NewFolder(), "missing", "p.smspkg");

            Assert.Equal(GlobalEnumerations.IOReturnCodes.INVALID_PATH, manager.SaveSMSPackage(manager.GetSMSPackage(), file, true));
        }

        [Fact]
        public void SMSScannerDOMShowsActivationAndRules()
        {
            ApplicationManager manager = TestSetup.Manager;
            SMSPackage package = manager.GetSMSPackage();
            SMSRule rule;
            package.AddNewRule(out rule);

            // The DOM presents the package as scanner-style parameters. Its file name begins with
            // "SMS Package_" plus the package name, the mode parameter shows the caption of the
            // package's ExecutionMode, and a rule without a plug-in shows "Not Selected".
            Scanner dom = manager.GetSMSScannerDOM(package);

            Assert.StartsWith("SMS Package_" + package.Name + "_", dom.ConfigFileName);
            Assert.Contains(dom.RawParameterDictionary.Values, p => p.Title == "SMS Operation Mode" && p.CurrentValue.Value == package.ExecutionMode.Caption);
            Assert.Contains(dom.RawParameterDictionary.Values, p => p.Title == "Plug-in" && p.CurrentValue.Value == "Not Selected");
        }

        [Fact]
        public void SFDPackageOfMissingFolderHasPathError()
        {
            ApplicationManager manager = TestSetup.Manager;

            // A folder that does not exist gives PATH_ERROR. An existing empty folder gives OK and
            // a package with exactly one rule, which has firmware download enabled.
            Assert.Equal(GlobalEnumerations.SMSPackageStates.PATH_ERROR, manager.GetSFDPackage(Path.Combine(TestSetup.NewFolder(), "missing")).Status);
            SMSPackage package = manager.GetSFDPackage(TestSetup.NewFolder());
            Assert.Equal(GlobalEnumerations.SMSPackageStates.OK, package.Status);
            Assert.True(Assert.Single(package.Rules).EnableFirmwareDownload);
        }
    
        [Fact]
        public void BundledPluginMissingFromRepositoryIsImportedFromThePackage()
        {
            ApplicationManager manager = TestSetup.Manager;
            // The plug-in has to be in the repository first, so that the rule can refer to it and
            // the save can bundle it into the package file.
            ScannerPlugInVersion plugin = TestPlugins.Import("SMSPK", "SMSPK-M1", "01.00", "SMSFW100");
            SMSPackage package = manager.GetSMSPackage();
            SMSRule rule;
            package.AddNewRule(out rule);
            rule.Plugin = plugin;
            string file = Path.Combine(TestSetup.NewFolder(), "bundle.smspkg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(package, file, false));
            // The installed folder is the application-data path with backslashes turned into the
            // platform separator, then "Plug-ins", then the plug-in's FullNameEx.
            string installed = Path.Combine(Paths.ApplicationData.Replace('\\', Path.DirectorySeparatorChar), "Plug-ins", plugin.FullNameEx);
            Directory.Delete(installed, true);
            // After the folder is deleted, the list is refreshed so the manager no longer sees the
            // plug-in; opening the package must then install it again from the bundle.
            manager.RefreshPluginList();

            SMSRule read = Assert.Single(manager.GetSMSPackage(file, false).Rules);

            Assert.True(Directory.Exists(installed));
            Assert.Equal(GlobalEnumerations.PluginStates.LocallyAvailable, read.PluginState);
            Assert.Equal(plugin.FullNameEx, read.Plugin.FullNameEx);
        }

        [Fact]
        public void BundledPluginNewerThanTheRepositoryOneIsImportedFromThePackage()
        {
            ApplicationManager manager = TestSetup.Manager;
            // Revision 01.01 is saved inside the package. Its installed folder is then deleted and
            // 01.00 of the same plug-in and model is imported, as the comment below notes.
            ScannerPlugInVersion newer = TestPlugins.Import("SMSNW", "SMSNW-M1", "01.01", "SMSFW400");
            SMSPackage package = manager.GetSMSPackage();
            SMSRule rule;
            package.AddNewRule(out rule);
            rule.Plugin = newer;
            string file = Path.Combine(TestSetup.NewFolder(), "newer.smspkg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(package, file, false));
            // The repository holds only the older revision.
            string installed = Path.Combine(Paths.ApplicationData.Replace('\\', Path.DirectorySeparatorChar), "Plug-ins", newer.FullNameEx);
            Directory.Delete(installed, true);
            TestPlugins.Import("SMSNW", "SMSNW-M1", "01.00", "SMSFW400");

            SMSRule read = Assert.Single(manager.GetSMSPackage(file, false).Rules);

            // Opening the package installs the 01.01 folder again, and the rule points at that
            // newer revision rather than at the repository's 01.00.
            Assert.True(Directory.Exists(installed));
            Assert.Equal(newer.FullNameEx, read.Plugin.FullNameEx);
            Assert.Equal(GlobalEnumerations.PluginStates.LocallyAvailable, read.PluginState);
        }

        [Fact]
        public void OfflineListsLeaveOutTheirExcludedFamilies()
        {
            ApplicationManager manager = TestSetup.Manager;
            // Three families are imported. SMSPK must appear in the SMS list and in the
            // SFD-unsupported list, T20x0 must be left out of the SMS list, and MP6SMS must be in
            // the SFD-supported list and not in the unsupported one.
            TestPlugins.Import("SMSPK", "SMSPK-M1", "01.00", "SMSFW100");
            TestPlugins.Import("T20x0", "T20x0-SMS", "01.00", "SMSFW200");
            TestPlugins.Import("MP6SMS", "MP6SMS-M1", "01.00", "SMSFW300");

            Assert.Contains("SMSPK", manager.GetOfflineSMSScannerList().Keys);
            Assert.DoesNotContain("T20x0", manager.GetOfflineSMSScannerList().Keys);
            Assert.Contains("MP6SMS", manager.GetOfflineSFDSupportedScannerList().Keys);
            Assert.DoesNotContain("SMSPK", manager.GetOfflineSFDSupportedScannerList().Keys);
            Assert.Contains("SMSPK", manager.GetOfflineSFDUnsupportedScannerList().Keys);
            Assert.DoesNotContain("MP6SMS", manager.GetOfflineSFDUnsupportedScannerList().Keys);
        }

        [Fact]
        public void SFDPackageIsWrittenWithDefaultsForRulesWithoutConfiguration()
        {
            ApplicationManager manager = TestSetup.Manager;
            // GetSFDPackage with an existing folder starts with one rule. A second rule on another
            // model is added so that the two defaults files written below can be told apart.
            SMSPackage package = manager.GetSFDPackage(TestSetup.NewFolder());
            package.Rules[0].Plugin = TestPlugins.Import("SMSPK", "SMSPK-M1", "01.00", "SMSFW100");
            SMSRule second;
            package.AddNewRule(out second);
            second.Plugin = TestPlugins.Import("SMSPK", "SMSPK-M2", "01.00", "SMSFW200");
            string drive = TestSetup.NewFolder();
            // Before the save nothing is on the drive, so the check reports Success; after the
            // save the same check reports FILE_ALREADY_EXISTS.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.IsSDFFolderExist(package, drive));

            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSFDPackage(package, drive));

            Assert.Equal(GlobalEnumerations.IOReturnCodes.FILE_ALREADY_EXISTS, manager.IsSDFFolderExist(package, drive));
            // Each rule holds the defaults of its own model, though both were saved within a second.
            foreach (SMSRule rule in package.Rules)
            {
                // Each rule gets a folder named by its Id under the drive's flash-drive folder,
                // and that folder holds exactly one file. The file opens as a Scanner named
                // "Defaults" on the rule's own plug-in.
                Scanner defaults = manager.GetScanner(Assert.Single(Directory.GetFiles(Path.Combine(drive, "Pritatro_Flash_Drive", rule.Id.ToString()))), false);
                Assert.Equal("Defaults", defaults.ConfigName);
                Assert.Equal(rule.Plugin.FullNameEx, defaults.Plugin.FullNameEx);
            }
            // Saving to a drive folder that does not exist gives INVALID_PATH.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.INVALID_PATH, manager.SaveSFDPackage(package, Path.Combine(drive, "missing")));
        }

        [Fact]
        public void SFDScannerDOMShowsFactoryDefaultsForRulesWithoutConfiguration()
        {
            ApplicationManager manager = TestSetup.Manager;
            // A new staging package has the data definition's defaults, no rules and nothing to save.
            SMSPackage package = manager.GetSFDPackage();
            Assert.True(package.GlobalData.IsSaved);
            Assert.Empty(package.Rules);
            SMSRule rule;
            package.AddNewRule(out rule);
            rule.Plugin = TestPlugins.Import("SMSPK", "SMSPK-M1", "01.00", "SMSFW100");

            // For a new package, the DOM's file name carries "New Package" where the package name
            // goes. The plug-in is shown as plug-in name and model joined by "-", and a rule
            // without a configuration file shows "Factory Defaults".
            Scanner dom = manager.GetSFDScannerDOM(package);

            Assert.StartsWith("Staging Package_New Package_", dom.ConfigFileName);
            Assert.Contains(dom.RawParameterDictionary.Values, p => p.Title == "Plug-in" && p.CurrentValue.Value == "SMSPK-SMSPK-M1");
            Assert.Contains(dom.RawParameterDictionary.Values, p => p.Title == "Configuration File" && p.CurrentValue.Value == "Factory Defaults");
        }

        // A staging configuration as a staged scanner writes it.
        private static string WriteStagingConfig(string folder, string name, string serial, string model)
        {
            // The file is named after the configuration with the ".STGCFG" extension, inside the
            // given folder.
            string file = Path.Combine(folder, name + ".STGCFG");
            // The metadata carries the model, serial and name, with firmware fixed at SMSFW100.
            // Attribute 1 holds "2", attribute 2 holds "false", and attribute 616 holds the name
            // followed by " staged config name".
            File.WriteAllText(file, "<staging-config><metadata><model>" + model + "</model><firmware>SMSFW100</firmware><serial-number>" + serial +
                "</serial-number><config-name>" + name + "</config-name></metadata><attrib_list>" +
                "<attribute><id>1</id><value>2</value></attribute><attribute><id>2</id><value>false</value></attribute>" +
                "<attribute><id>616</id><value>" + name + " staged config name</value></attribute></attrib_list></staging-config>");
            return file;
        }

        [Fact]
        public void StagingConfigOpensOnItsPlugin()
        {
            ApplicationManager manager = TestSetup.Manager;
            TestPlugins.Import("SMSPK", "SMSPK-M1", "01.00", "SMSFW100");
            string folder = TestSetup.NewFolder();

            Scanner scanner = manager.GetScanner(WriteStagingConfig(folder, "Main", "S1", "SMSPK-M1"), false);

            Assert.Equal(GlobalEnumerations.PluginStates.LOCAL, scanner.PluginState);
            // Values read back as text, and the stored "false" of attribute 2 becomes "0".
            Assert.Equal("2", scanner.RawParameterDictionary["1"].CurrentValue.Value);
            Assert.Equal("0", scanner.RawParameterDictionary["2"].CurrentValue.Value);
            // The name comes from attribute 616 cut to 16 characters: "Main staged config name"
            // becomes "Main staged conf".
            Assert.Equal("Main staged conf", scanner.ConfigName);
            // When no plug-in in the repository matches the model, GetScannerFromSFDConfig returns
            // a scanner in state INVALID_SFC.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.INVALID_SFC, manager.GetScannerFromSFDConfig(WriteStagingConfig(folder, "Other", "S2", "NOSUCHMODEL"), false).State);
        }

        [Fact]
        public void StagingFolderTreeHasTheMainConfigOverItsActivities()
        {
            ApplicationManager manager = TestSetup.Manager;
            TestPlugins.Import("SMSPK", "SMSPK-M1", "01.00", "SMSFW100");
            string drive = TestSetup.NewFolder();
            // The configurations are placed in a "Staging_Files-Main" folder under the drive's
            // flash-drive folder, which is where GetSFDScannerTreeFromPath finds them.
            string staging = Path.Combine(drive, "Pritatro_Flash_Drive", "Staging_Files-Main");
            Directory.CreateDirectory(staging);
            WriteStagingConfig(staging, "Main", "S1", "SMSPK-M1");
            WriteStagingConfig(staging, "Activity", "S2", "SMSPK-M1");

            var tree = manager.GetSFDScannerTreeFromPath(drive);

            // The tree has a single key, the main configuration S1. Its list starts with S1 itself
            // and holds the activity S2 with ParentScannerID 1.
            var main = Assert.Single(tree);
            Assert.Equal("S1", main.Key.SerialNumber);
            Assert.Equal("S1", main.Value[0].SerialNumber);
            Assert.Single(main.Value, s => s.SerialNumber == "S2" && s.ParentScannerID == 1);
        }
    
        [Fact]
        public void PackagesAndStagingConfigsOpenFromTheCommandLineAsValid()
        {
            ApplicationManager manager = TestSetup.Manager;
            string folder = TestSetup.NewFolder();
            string package = Path.Combine(folder, "opened.smspkg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(manager.GetSMSPackage(), package, false));
            string staging = WriteStagingConfig(folder, "Opened", "S3", "SMSPK-M1");
            // The handler keeps only the latest event arguments, so each pair of asserts checks
            // the file that was just passed in.
            FileClickedEventArgs received = null;
            EventHandler<FileClickedEventArgs> handler = (s, e) => received = e;
            NGEvents.GetManager().FileClickedEvent += handler;
            try
            {
                manager.CommandLineParameterRecieved(package);
                Assert.Equal(GlobalEnumerations.FileTypes.SMS_PACKAGE, received.Type);
                Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, received.IOCode);
                manager.CommandLineParameterRecieved(staging);
                Assert.Equal(GlobalEnumerations.FileTypes.STAGING_CONFIGFILE, received.Type);
                Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, received.IOCode);
            }
            finally
            {
                // Removing the handler in finally, even after a failed assert, keeps it from
                // receiving events raised by later tests.
                NGEvents.GetManager().FileClickedEvent -= handler;
            }
        }
    }
}
