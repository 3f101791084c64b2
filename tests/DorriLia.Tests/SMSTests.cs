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
            string unlisted = Path.Combine(TestSetup.NewFolder(), "unlisted.smspkg");
            string file = Path.Combine(TestSetup.NewFolder(), "saved.smspkg");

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
            Assert.Equal(rule.RecurrentPattern.Value, read.RecurrentPattern.Value);
            Assert.True(reopened.GlobalData.IsSaved);
        }
    
        [Fact]
        public void PackageWithoutRulesGetsOneWhenOpened()
        {
            ApplicationManager manager = TestSetup.Manager;
            string file = Path.Combine(TestSetup.NewFolder(), "empty.smspkg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(manager.GetSMSPackage(), file, false));

            Assert.Single(manager.GetSMSPackage(file, false).Rules);
        }

        [Fact]
        public void UnreadablePackageFileGivesPathError()
        {
            string file = Path.Combine(TestSetup.NewFolder(), "broken.smspkg");
            File.WriteAllText(file, "not a package");

            SMSPackage package = TestSetup.Manager.GetSMSPackage(file, true);

            Assert.Equal(GlobalEnumerations.SMSPackageStates.PATH_ERROR, package.Status);
            Assert.Empty(package.Rules);
        }

        [Fact]
        public void PackageSavedToMissingFolderGivesInvalidPath()
        {
            ApplicationManager manager = TestSetup.Manager;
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

            Scanner dom = manager.GetSMSScannerDOM(package);

            Assert.StartsWith("SMS Package_" + package.Name + "_", dom.ConfigFileName);
            Assert.Contains(dom.RawParameterDictionary.Values, p => p.Title == "SMS Operation Mode" && p.CurrentValue.Value == package.ExecutionMode.Caption);
            Assert.Contains(dom.RawParameterDictionary.Values, p => p.Title == "Plug-in" && p.CurrentValue.Value == "Not Selected");
        }

        [Fact]
        public void SFDPackageOfMissingFolderHasPathError()
        {
            ApplicationManager manager = TestSetup.Manager;

            Assert.Equal(GlobalEnumerations.SMSPackageStates.PATH_ERROR, manager.GetSFDPackage(Path.Combine(TestSetup.NewFolder(), "missing")).Status);
            SMSPackage package = manager.GetSFDPackage(TestSetup.NewFolder());
            Assert.Equal(GlobalEnumerations.SMSPackageStates.OK, package.Status);
            Assert.True(Assert.Single(package.Rules).EnableFirmwareDownload);
        }
    }
}
