/*
 * Tests that mailing an SMS package, a scanner configuration or scanner statistics through
 * ApplicationManager writes one message folder into the outbox named by a settings node. Each
 * message folder holds message.txt and the attachment. Each mailing test first points that setting
 * at a new empty folder with UseNewOutbox, mails, and then reads the single subfolder. It checks
 * the attachment's name, the subject and body text, and that mailing leaves the object's stored
 * file name as it was. One test turns the outbox path into a file, so the mail cannot be written
 * and the call returns false.
 */
using System;
using System.IO;
using System.Linq;
using NGScannerCommunication;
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
        /// <summary>
        /// Settings node that decides where mailed messages are written; each test rewrites it so
        /// its messages land in a folder it owns.
        /// </summary>
        private const string OutboxSetting = "/appconfig/settings/email/outbox-folder";

        // Points the mail client at a new empty outbox and returns it.
        private static string UseNewOutbox(ApplicationManager manager)
        {
            string outbox = TestSetup.NewFolder();
            // Asserting the result here makes a rejected setting fail at once, not later as an
            // empty outbox.
            Assert.True(manager.Resources.SetSettingNode(OutboxSetting, outbox));
            return outbox;
        }

        [Fact]
        public void NeverSavedPackageIsMailedUnderItsNameAndDate()
        {
            ApplicationManager manager = TestSetup.Manager;
            string outbox = UseNewOutbox(manager);
            // A package from the no-argument overload has never been saved, so the attachment name
            // is built from the package name and the date, and Filename stays "" after mailing.
            SMSPackage package = manager.GetSMSPackage();
            package.Name = "Mail " + Guid.NewGuid().ToString("N");
            package.Notes = "Notes " + Guid.NewGuid().ToString("N");

            Assert.True(manager.EmailSMSPackage(package));

            Assert.Equal("", package.Filename);
            // Assert.Single fails if the mail produced no message folder or more than one.
            string message = Assert.Single(Directory.GetDirectories(outbox));
            // With Name "Mail x" the expected file is "SMS Package_Mail x_" + today in yyyy.MM.dd
            // + ".smspkg".
            string attachment = Path.Combine(message, "SMS Package_" + package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd") + ".smspkg");
            // Reopening the attachment proves it is a readable package carrying the same name, not
            // just a file with the right name.
            Assert.Equal(package.Name, manager.GetSMSPackage(attachment, false).Name);
            string text = File.ReadAllText(Path.Combine(message, "message.txt"));
            // The expected subject has two spaces after the dash.
            Assert.Contains("Subject: " + package.Name + " -  SMS Package Options", text);
            Assert.Contains(package.Notes, text);
        }

        [Fact]
        public void MailThatCannotBeWrittenFailsAndKeepsThePackageFileName()
        {
            ApplicationManager manager = TestSetup.Manager;
            string blocked = Path.Combine(TestSetup.NewFolder(), "not-a-folder");
            // A plain file sits at the outbox path, so no message folder can be created there.
            File.WriteAllText(blocked, "");
            Assert.True(manager.Resources.SetSettingNode(OutboxSetting, blocked));
            SMSPackage package = manager.GetSMSPackage();
            string file = Path.Combine(TestSetup.NewFolder(), "kept.smspkg");
            // Saving first gives the package a Filename, which the failed mail must leave
            // unchanged.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveSMSPackage(package, file, false));

            Assert.False(manager.EmailSMSPackage(package));

            Assert.Equal(file, package.Filename);
        }
    
        // The single message of the outbox: its text, and the attachment path (checked to exist).
        private static string ReadMessage(string outbox, string attachmentName, out string attachment)
        {
            // Callers need a fresh outbox, since a second message folder makes this fail.
            string message = Assert.Single(Directory.GetDirectories(outbox));
            attachment = Path.Combine(message, attachmentName);
            // The attachment must exist under the exact expected name before the text is read.
            Assert.True(File.Exists(attachment));
            return File.ReadAllText(Path.Combine(message, "message.txt"));
        }

        [Fact]
        public void ConfigurationIsMailedWithItsBodyFilledAndAttached()
        {
            ApplicationManager manager = TestSetup.Manager;
            string outbox = UseNewOutbox(manager);
            // The imported plug-in has family SMSPK, model SMSPK-M1, revision 01.00 and firmware
            // SMSFW100.
            ScannerPlugInVersion plugin = TestPlugins.Import("SMSPK", "SMSPK-M1", "01.00", "SMSFW100");
            Scanner scanner = manager.GetScanner(plugin);
            string name = "mailed-" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(TestSetup.NewFolder(), name + ".scncfg");
            // The configuration file is never written; the attachment still takes the name name +
            // ".scncfg", and ConfigFileName must be unchanged afterwards.
            scanner.ConfigFileName = file;
            scanner.ConfigName = "Mailed";
            scanner.Notes = "Notes " + name;

            Assert.True(manager.EmailScannerConfiguration(scanner));

            Assert.Equal(file, scanner.ConfigFileName);
            string attachment;
            string text = ReadMessage(outbox, name + ".scncfg", out attachment);
            // The subject is family, then the configuration file name without its extension.
            Assert.Contains("Subject: SMSPK - " + name + " Configuration Options", text);
            Assert.Contains("Notes: " + scanner.Notes, text);
            Assert.Contains("Plug-in: " + plugin.FullNameEx, text);
            // The attachment reopens as a scanner configuration with the ConfigName set above.
            Assert.Equal("Mailed", manager.GetScanner(attachment, false).ConfigName);
        }

        [Fact]
        public void StatisticsAreMailedUnderTheScannerAndTime()
        {
            // This setting names the XML file that lists locally attached scanners; the finally
            // block sets it back to AttachedScanners.xml so later tests see that list.
            const string Setting = "/appconfig/settings/preference/scanner-stand-in/attached-scanners-file";
            ApplicationManager manager = TestSetup.Manager;
            string outbox = UseNewOutbox(manager);
            // The plug-in's model and firmware match the scanner entry written below, and it
            // declares the StatisticsOnline capability.
            TestPlugins.Import("SMSST", "SMSST-M1", "01.00", "SMSFW400", TestPlugins.SampleParameters,
                "<capabilities><capability id='StatisticsOnline' /></capabilities>");
            // SM plus eight upper-case hex characters from a new Guid, so names and subject cannot
            // match leftovers of earlier runs.
            string serial = "SM" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            string attached = Path.Combine(TestSetup.NewFolder(), "attached.xml");
            File.WriteAllText(attached, "<attached-scanners><scanner model='SMSST-M1' serial='" + serial + "' firmware='SMSFW400'>"
                + "<attribute id='15002' datatype='D'>120</attribute></scanner></attached-scanners>");
            Assert.True(manager.Resources.SetSettingNode(Setting, attached));
            StatScanner stat;
            try
            {
                // Single() fails unless exactly one local scanner is listed; GetScannerStatistics
                // must report Normal and fills stat.
                Assert.Equal(GlobalEnumerations.ScannerObjectStates.Normal, manager.GetScannerStatistics(manager.RSMControl.GetLocalScanners().Single(), out stat));
            }
            finally
            {
                manager.Resources.SetSettingNode(Setting, "AttachedScanners.xml");
            }
            stat.Notes = "Notes " + serial;

            Assert.True(manager.EmailScannerStatistics(stat));

            // The statistics were never saved, so their Filename is null or empty.
            Assert.True(string.IsNullOrEmpty(stat.Filename));
            string attachment;
            // Date and 12-hour time come from stat.TimeStamp; a time stamp of 14:05:09 gives
            // "02-05-09" in the attachment name.
            string text = ReadMessage(outbox, "Statistics File_SMSST-M1_" + serial + "_" + stat.TimeStamp.ToString("yyyy.MM.dd") + "_" + stat.TimeStamp.ToString("hh-mm-ss") + ".scnstc", out attachment);
            // The subject uses TimeStamp.ToString() with the current culture, not the file name's
            // format.
            Assert.Contains("Subject: SMSST-M1 - " + serial + " - " + stat.TimeStamp.ToString() + " - Scanner Statistics", text);
            Assert.Contains("Serial number: " + serial, text);
            Assert.Contains("Notes: " + stat.Notes, text);
        }
    }
}
