/*
 * Reads, refreshes, resets, saves, lists and exports scanner statistics through
 * ApplicationManager, using scanners described in an XML file that a setting points to. Each test
 * calls Attach: it imports the test plug-in once into a static field, writes a one-scanner file
 * with a fresh serial, points the setting at that file and reads the first statistics. Count then
 * changes one counter on the attached scanner through RSMControl. xUnit builds a new instance for
 * each test, so Dispose points the setting back to AttachedScanners.xml after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NGScannerCommunication;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// Scanner statistics from attached scanners (the scanner-driver stand-in) and from files.
    /// The plug-in family STATT is own to these tests.
    /// </summary>
    public class StatisticsTests : IDisposable
    {
        const string Setting = "/appconfig/settings/preference/scanner-stand-in/attached-scanners-file";
        readonly ApplicationManager _Manager = TestSetup.Manager;
        /// <summary>
        /// The serial is ST plus the first eight hex digits of a new GUID, upper-cased, for example
        /// ST3F9A0C12. This lets the asserts pick out this instance's scanner.
        /// </summary>
        readonly string _Serial = "ST" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        /// <summary>
        /// Static, so all tests share the plug-in imported by the first Attach.
        /// </summary>
        static ScannerPlugInVersion _Plugin;

        public void Dispose()
        {
            _Manager.Resources.SetSettingNode(Setting, "AttachedScanners.xml");
        }

        /// <summary>
        /// Attaches a scanner with a plug-in that has online statistics, and reads its statistics:
        /// 15002 and 15003 (group usage), 15010 (group events); 99 is no statistic.
        /// </summary>
        StatScanner Attach(out RSMScanner scanner)
        {
            if (_Plugin == null)
            {
                // The capabilities mark the plug-in as supporting online statistics; the model and
                // firmware match the scanner written below.
                _Plugin = TestPlugins.Import("STATT", "STATT-M1", "01.00", "SAAAAS00", TestPlugins.SampleParameters,
                    "<capabilities><capability id='StatisticsOnline' /></capabilities>");
            }
            string file = Path.Combine(TestSetup.NewFolder(), "attached.xml");
            // Attribute 616 is a string that later shows as ConfigName; the D-typed attributes
            // carry the counters.
            File.WriteAllText(file, "<attached-scanners><scanner model='STATT-M1' serial='" + _Serial + "' firmware='SAAAAS00'>"
                + "<attribute id='616' datatype='S'>Lane 4</attribute><attribute id='15002' datatype='D'>120</attribute>"
                + "<attribute id='15003' datatype='D'>40</attribute><attribute id='15010' datatype='D'>3</attribute>"
                + "<attribute id='99' datatype='D'>7</attribute></scanner></attached-scanners>");
            Assert.True(_Manager.Resources.SetSettingNode(Setting, file));
            // Single throws unless exactly one local scanner is listed, so the setting must point
            // at this file only.
            scanner = _Manager.RSMControl.GetLocalScanners().Single();
            StatScanner stat;
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Normal, _Manager.GetScannerStatistics(scanner, out stat));
            return stat;
        }

        /// <summary>The statistics as "id=value", in their order.</summary>
        static string Values(StatScanner stat)
        {
            // For example, the three statistics give "15002=120 15003=40 15010=3"; comparing these
            // strings also checks their order.
            return string.Join(" ", stat.Statistics.Values.Select(item => item.ID + "=" + item.DisplayValue));
        }

        /// <summary>The scanner counts on: the stand-in's value of the attribute changes.</summary>
        void Count(RSMScanner scanner, string id, int value)
        {
            // For id 15003 and value 41, the list is
            // <attrib_list><attribute><id>15003</id><datatype>D</datatype><value>41</value></attribute></attrib_list>.
            _Manager.RSMControl.SetAttributes(scanner, "<attrib_list><attribute><id>" + id + "</id><datatype>D</datatype><value>" + value + "</value></attribute></attrib_list>", true);
        }

        [Fact]
        public void AttachedScannerStatisticsAreReadAndRefreshed()
        {
            RSMScanner scanner;
            StatScanner stat = Attach(out scanner);
            Assert.Contains(_Manager.GetOnlineStatisticsSupportedScannerList(), s => s.SerialNumber == _Serial);
            Assert.True(_Manager.ScannerSupportStatistics(scanner));
            // Only the three statistic ids appear; attribute 99 and the 616 name are not listed as
            // statistics.
            Assert.Equal("15002=120 15003=40 15010=3", Values(stat));
            Assert.Equal("Power-on time (minutes)", stat.Statistics["15002"].Name);
            Assert.Equal(_Plugin.FullNameEx, stat.Plugin.FullNameEx);
            Assert.Equal("Lane 4", stat.ConfigName);

            Count(scanner, "15003", 41);
            // RefreshScannerStatistics reads the scanner again, so the counter set to 41 shows in
            // stat. Passing by ref lets the method put a new object into the variable.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Normal, _Manager.RefreshScannerStatistics(ref stat));
            Assert.Equal("41", stat.Statistics["15003"].CurrentValue.ToString());
            Count(scanner, "15003", 42);
            // UpdateScannerStatistics also picks up the new 42, while the other two counters keep
            // their values.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Normal, _Manager.UpdateScannerStatistics(ref stat));
            Assert.Equal("15002=120 15003=42 15010=3", Values(stat));
        }

        [Fact]
        public void ResetReachesTheScannerForOneGroupOrAll()
        {
            RSMScanner scanner;
            StatScanner stat = Attach(out scanner);
            // The usage group holds 15002 and 15003, so both become 0 while 15010, in the events
            // group, stays at 3.
            Assert.True(_Manager.ResetStatistics(ref stat, "usage"));
            Assert.Equal("15002=0 15003=0 15010=3", Values(stat));
            string reply;
            // Reading 15003 back from the scanner shows the reset reached the device and was not
            // only applied to stat.
            _Manager.RSMControl.GetScannerAttributes(scanner, "<attrib_list>15003</attrib_list>", out reply);
            Assert.Contains("<value>0</value>", reply);

            // An unknown group name gives false.
            Assert.False(_Manager.ResetStatistics(ref stat, "no-such-group"));
            Assert.True(_Manager.ResetAllStatistics(ref stat));
            Assert.Equal("15002=0 15003=0 15010=0", Values(stat));
        }

        [Fact]
        public void SavedStatisticsReadBackListAndExport()
        {
            RSMScanner scanner;
            StatScanner stat = Attach(out scanner);
            stat.Notes = "after the night shift";
            string folder = TestSetup.NewFolder();
            string file = Path.Combine(folder, "lane4.scnstc");
            // The save includes the Notes set above, which the read-back checks.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, _Manager.SaveScannerStatistics(stat, file));

            StatScanner read;
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Normal, _Manager.GetScannerStatistics(file, out read));
            Assert.Equal(Values(stat), Values(read));
            Assert.Equal("Trigger pulls", read.Statistics["15003"].Name);
            Assert.Equal("after the night shift", read.Notes);
            // Times are compared only to the whole second in this format, so any difference below
            // a second passes.
            Assert.Equal(stat.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss"), read.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss"));
            Assert.Equal(_Serial, read.SerialNumber);

            // Staging statistics sit in Pritatro\Statistic_Files; other files are not listed.
            string staging = Path.Combine(folder, "Pritatro", "Statistic_Files");
            Directory.CreateDirectory(staging);
            // The folder now holds lane4.scnstc, a copy of it as drive.stgstc under
            // Pritatro/Statistic_Files, and notes.txt. The count of two means both statistics
            // files are listed and the text file is not.
            File.Copy(file, Path.Combine(staging, "drive.stgstc"));
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");
            List<ScannerFileItem> items = _Manager.GetStatFilesFromFolder(folder);
            Assert.Equal(2, items.Count);
            // The staging file is a copy of the saved file, so both items carry the same model,
            // serial, firmware and time.
            Assert.All(items, item => Assert.Equal("STATT-M1 " + _Serial + " SAAAAS00 " + stat.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss"),
                item.Model + " " + item.SerialNumber + " " + item.Firmware + " " + item.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss")));

            string csv = Path.Combine(folder, "lane4.csv");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, _Manager.ExportStatisticsToCSV(read, csv));
            string[] lines = File.ReadAllLines(csv);
            // The detail line puts two spaces before "Serial No:", and each statistic line holds
            // its id, name and value.
            Assert.Contains("Scanner Details:,Model: STATT-M1  Serial No: " + _Serial, lines);
            Assert.Contains("15002,Power-on time (minutes),120", lines);
            Assert.Contains("15010,Host reconnections,3", lines);
        }

        [Fact]
        public void ChangedOrMissingFileGivesItsState()
        {
            RSMScanner scanner;
            StatScanner stat = Attach(out scanner);
            string folder = TestSetup.NewFolder();
            string file = Path.Combine(folder, "lane4.scnstc");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, _Manager.SaveScannerStatistics(stat, file));
            StatScanner read;

            // A staging file carries no self-hash and is read as it is.
            string stagingFile = Path.Combine(folder, "drive.stgstc");
            // Changing 120 to 121 in the staging copy is still read as Normal, and the new value
            // shows.
            File.WriteAllText(stagingFile, File.ReadAllText(file).Replace("<value>120</value>", "<value>121</value>"));
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Normal, _Manager.GetScannerStatistics(stagingFile, out read));
            Assert.Equal("121", read.Statistics["15002"].DisplayValue);

            // The same edit to the hashed .scnstc file no longer matches its hash, so the read
            // gives NotValid instead of 121.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<value>120</value>", "<value>121</value>"));
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.NotValid, _Manager.GetScannerStatistics(file, out read));
            File.Delete(file);
            // After the file is deleted, the read gives File_Not_Found.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.File_Not_Found, _Manager.GetScannerStatistics(file, out read));
        }
    }
}
