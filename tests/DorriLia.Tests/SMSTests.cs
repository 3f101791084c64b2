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
            string file = Path.Combine(TestSetup.NewFolder(), "saved.smspkg");

            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(package, file, true));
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
    }
}
