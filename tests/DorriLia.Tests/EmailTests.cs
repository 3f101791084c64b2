using System;
using System.IO;
using DorriLia;
using NGSMSPackage;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// E-mail of SMS packages, configurations and statistics through the mail-client stand-in.
    /// </summary>
    public class EmailTests
    {
        private const string OutboxSetting = "/appconfig/settings/email/outbox-folder";

        // Points the mail client at a new empty outbox and returns it.
        private static string UseNewOutbox(ApplicationManager manager)
        {
            string outbox = TestSetup.NewFolder();
            Assert.True(manager.Resources.SetSettingNode(OutboxSetting, outbox));
            return outbox;
        }

        [Fact]
        public void NeverSavedPackageIsMailedUnderItsNameAndDate()
        {
            ApplicationManager manager = TestSetup.Manager;
            string outbox = UseNewOutbox(manager);
            SMSPackage package = manager.GetSMSPackage();
            package.Name = "Mail " + Guid.NewGuid().ToString("N");
            package.Notes = "Notes " + Guid.NewGuid().ToString("N");

            Assert.True(manager.EmailSMSPackage(package));

            Assert.Equal("", package.Filename);
            string message = Assert.Single(Directory.GetDirectories(outbox));
            string attachment = Path.Combine(message, "SMS Package_" + package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd") + ".smspkg");
            Assert.Equal(package.Name, manager.GetSMSPackage(attachment, false).Name);
            string text = File.ReadAllText(Path.Combine(message, "message.txt"));
            Assert.Contains("Subject: " + package.Name + " -  SMS Package Options", text);
            Assert.Contains(package.Notes, text);
        }

        [Fact]
        public void MailThatCannotBeWrittenFailsAndKeepsThePackageFileName()
        {
            ApplicationManager manager = TestSetup.Manager;
            string blocked = Path.Combine(TestSetup.NewFolder(), "not-a-folder");
            File.WriteAllText(blocked, "");
            Assert.True(manager.Resources.SetSettingNode(OutboxSetting, blocked));
            SMSPackage package = manager.GetSMSPackage();
            string file = Path.Combine(TestSetup.NewFolder(), "kept.smspkg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(package, file, false));

            Assert.False(manager.EmailSMSPackage(package));

            Assert.Equal(file, package.Filename);
        }
    }
}
