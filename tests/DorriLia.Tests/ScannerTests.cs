/*
 * Tests drive ApplicationManager against attached scanners that each test describes in its own
 * XML. Attach writes that XML to a file, points the attached-scanners setting at it and reads the
 * scanners back through RSMControl.GetLocalScanners; Dispose points the setting back at
 * AttachedScanners.xml. Serials carry a per-instance id, so this test's lines in
 * RSMControl.CallRecord, the record of driver calls, can be told apart from others'. Recorded
 * polls that record for calls made in the background. The tests cover state signals, multipoint
 * and reboots, view selection, configuration reads from RSM and serial scanners, plug-in matching
 * and image settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Threading;
using NGScannerCommunication;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// Attached scanners, through the scanner-driver stand-in and the scanners each test's own file describes.
    /// </summary>
    public class ScannerTests : IDisposable
    {
        /// <summary>
        /// This is the settings path of the attached-scanners file; Attach changes it and Dispose
        /// restores it.
        /// </summary>
        const string Setting = "/appconfig/settings/preference/scanner-stand-in/attached-scanners-file";
        readonly ApplicationManager _Manager = TestSetup.Manager;
        /// <summary>
        /// The id is eight upper-case hex characters of a new GUID. Attach replaces each "#" in the
        /// XML serials with it, so serials such as "B" + _Id differ from those of other tests.
        /// </summary>
        readonly string _Id = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        public void Dispose()
        {
            // xUnit calls Dispose after every test, so the next test starts from the default file
            // again even if this one failed.
            _Manager.Resources.SetSettingNode(Setting, "AttachedScanners.xml");
        }

        /// <summary>Attaches the scanners of the xml ("#" in serials becomes this test's id).</summary>
        List<RSMScanner> Attach(string scanners)
        {
            string file = Path.Combine(TestSetup.NewFolder(), "attached.xml");
            // The fragments are wrapped in one root element. The tests index the returned list in
            // the order the fragments were written.
            File.WriteAllText(file, "<attached-scanners>" + scanners.Replace("#", _Id) + "</attached-scanners>");
            // SetSettingNode must succeed, or the scanners read next would come from the previous
            // file.
            Assert.True(_Manager.Resources.SetSettingNode(Setting, file));
            return _Manager.RSMControl.GetLocalScanners();
        }

        /// <summary>Waits up to five seconds for a record line of the stand-in.</summary>
        bool Recorded(string line)
        {
            // 50 tries at 100 ms each make up the five seconds, and the loop returns as soon as
            // the line appears.
            for (int i = 0; i < 50; i++)
            {
                if (_Manager.RSMControl.CallRecord.Contains(line))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// This is a cordless base whose attribute 616 supplies the configuration name "Dock 1"
        /// checked below.
        /// </summary>
        const string Base = "<scanner model='DS6878-SR20007WR' serial='B#' firmware='PAABLS00-005-R05' bluetooth-state='1'>"
            + "<property name='DeviceClass'>Cordless Base</property><attribute id='20011' datatype='S'>2.0</attribute>"
            + "<attribute id='616' datatype='S'>Dock 1</attribute><attribute id='538' datatype='F'>True</attribute></scanner>";
        /// <summary>
        /// The cordless scanner carries no attributes, so a name read from it finds none; the
        /// DataUnknown case at the end relies on this.
        /// </summary>
        const string Cordless = "<scanner model='LS4278-SR20007ZZR' serial='C#' firmware='PAAAAS00-001'>"
            + "<property name='DeviceClass'>Cordless Scanner</property></scanner>";
        /// <summary>
        /// This MP6000 entry reports a firmware download in progress. It is the scanner
        /// IsSlowScanner accepts, and the one rebooted on its own before "reboot all".
        /// </summary>
        const string Slow = "<scanner model='MP6000-0U0L0LC0000WR' serial='M#' firmware='CAAGRS00-001'>"
            + "<property name='FirmwareUpdateStatus'>Download in progress</property></scanner>";

        [Fact]
        public void StatesAndSignalsReachTheAttachedScanners()
        {
            List<RSMScanner> scanners = Attach(Base + Cordless + Slow);
            RSMScanner dock = scanners[0], cordless = scanners[1], slow = scanners[2];
            Assert.True(dock.IsRSM2);
            Assert.Equal("Dock 1", dock.ConfigName);
            // Models with "78" in their first eight characters get their own codes.
            _Manager.SetRSMScannerStateSync(dock, GlobalEnumerations.RSMScannerStates.Idle);
            // The synchronous call has written its record line by the time it returns, so a plain
            // Contains is enough here.
            Assert.Contains("B" + _Id + " beeper-led 61,70 100ms", _Manager.RSMControl.CallRecord);

            Assert.False(_Manager.IsBluetoothScanner(dock));
            Assert.True(_Manager.IsBluetoothScanner(cordless));
            Assert.True(_Manager.IsSlowScanner(slow));
            // Each scanner and state produces its own code list and duration in the record line;
            // the test compares the exact lines.
            _Manager.SetRSMScannerStateSync(cordless, GlobalEnumerations.RSMScannerStates.Idle);
            Assert.Contains("C" + _Id + " beeper-led 63,68,61,70 1000ms", _Manager.RSMControl.CallRecord);
            _Manager.SetRSMScannerStateSync(slow, GlobalEnumerations.RSMScannerStates.Firmware);
            Assert.Contains("M" + _Id + " beeper-led 9,7,5 10ms", _Manager.RSMControl.CallRecord);
            // The asynchronous call can return before the signal is recorded, so this check polls
            // with Recorded.
            _Manager.SetRSMScannerStateAsync(dock, GlobalEnumerations.RSMScannerStates.Testing);
            Assert.True(Recorded("B" + _Id + " beeper-led 65 10ms"));

            // The firmware-download readiness check switches the dock out of multipoint:
            // IsMultipoint is true before that call and false after it.
            Assert.True(_Manager.IsMultipoint(dock));
            Assert.True(_Manager.IsBluetoothScannersFirmwareDownloadReady(scanners));
            Assert.False(_Manager.IsMultipoint(dock));

            // RefreshConfigName reads the name back into dock through ref, padded to 16
            // characters: "Lane 4" plus ten spaces. The next assert shows that the driver holds
            // the padded form too.
            _Manager.SetConfigName("Lane 4", dock);
            Assert.Equal(RSMStatus.Success, _Manager.RefreshConfigName(ref dock));
            Assert.Equal("Lane 4          ", dock.ConfigName);
            Assert.Equal(dock.ConfigName, _Manager.RSMControl.GetLocalScanners()[0].ConfigName);

            RSMScanner oldest;
            // With a single scanner in the list, that scanner is the oldest and the call succeeds.
            Assert.True(_Manager.CompareRSMScanners(new List<RSMScanner> { slow }, out oldest));
            Assert.Same(slow, oldest);
            // A base without a paired scanner needs a plug-in in the repository.
            Assert.False(_Manager.CompareRSMScanners(scanners, out oldest));

            // The oldest scanner takes the secondary model of the scanner picked before it.
            TestPlugins.Import("SCNTH", "SCNTH-M1", "01.00", "SCNTHS00");
            List<RSMScanner> pair = Attach("<scanner model='SCNTH-M1' serial='H#' firmware='SCNTHS01' secondary-model='SCNTH-BT' secondary-firmware='SCNTHB01' />"
                + "<scanner model='SCNTH-M1' serial='I#' firmware='SCNTHS00' />");
            Assert.True(_Manager.CompareRSMScanners(pair, out oldest));
            Assert.Equal("I" + _Id, oldest.SerialNumber);
            Assert.Equal("SCNTH-BT", oldest.SecondaryModel);
        }

        [Fact]
        public void SessionRebootsTracksViewsAndCleansUp()
        {
            List<RSMScanner> scanners = Attach(Base + Slow);
            RSMScanner dock = scanners[0], slow = scanners[1];
            // The scanners found are set to Idle in the background (until CleanUp below).
            Assert.True(Recorded("B" + _Id + " beeper-led 61,70 100ms"));
            // These rows are what the views work with. ActionMessage tells what a scanner is
            // doing, and only the "Updating firmware: " row counts as busy below.
            ScannerEx dockRow = new ScannerEx { Model = dock.Model, SerialNumber = dock.SerialNumber, Scanner = dock, ActionMessage = "Idle" };
            ScannerEx slowRow = new ScannerEx { Model = slow.Model, SerialNumber = slow.SerialNumber, Scanner = slow, ActionMessage = "Updating firmware: " };
            FindMultipleScannerData data = new FindMultipleScannerData();
            data.OnlineScannerList.Add(dockRow);
            data.OnlineScannerList.Add(slowRow);
            _Manager.SetDSLData(data);
            // The serial is passed with a leading space and still matches the slow row. The idle
            // dock row is not busy, and an unknown serial finds nothing.
            Assert.True(_Manager.IsScannerBusy(slow.Model, " " + slow.SerialNumber));
            Assert.False(_Manager.IsScannerBusy(dock.Model, dock.SerialNumber));
            Assert.False(_Manager.IsScannerBusy(dock.Model, "X" + _Id));

            _Manager.SetDataViewSelectedScanner(dockRow);
            // Selection is matched on model and serial, so a new row with the same two values
            // counts as selected.
            Assert.True(_Manager.IsSelectedInDataView(new ScannerEx { Model = dock.Model, SerialNumber = dock.SerialNumber }));
            Assert.False(_Manager.IsSelectedInDataView(slowRow));
            _Manager.ReleaseDataViewScanner();
            Assert.False(_Manager.IsSelectedInDataView(dockRow));
            // The stats view can hold several scanners at once; releasing one leaves the other
            // selected.
            _Manager.SetStatsViewSelectedScanner(dockRow);
            _Manager.SetStatsViewSelectedScanner(slowRow);
            _Manager.ReleaseStatsViewScanner(dock);
            Assert.False(_Manager.IsSelectedInStatsView(dockRow));
            Assert.True(_Manager.IsSelectedInStatsView(slowRow));
            _Manager.ReleaseStatsViewScanner(slow);

            // A reboot drops what was written for the time being; a scanner downloading firmware is rebooted on its own first.
            _Manager.DisableMultipoint(dock, false);
            _Manager.RebootAllScanners();
            // Beeper/LED calls of background state changes may come in between.
            List<string> record = _Manager.RSMControl.CallRecord.FindAll(l => !l.Contains("beeper-led"));
            // Only the last two lines that are not signals are compared, so lines left by earlier
            // calls do not matter.
            Assert.Equal(new[] { "M" + _Id + " reboot", "reboot all" }, record.GetRange(record.Count - 2, 2));
            Assert.True(_Manager.IsMultipoint(dock));

            _Manager.DisableMultipoint(dock, true);
            _Manager.RebootAllScanners();
            Assert.False(_Manager.IsMultipoint(dock));

            // CleanUp switches auto-switching off, reboots the downloading scanner, then reboots
            // all scanners and ends with "cleanup", in that order.
            _Manager.CleanUp();
            record = _Manager.RSMControl.CallRecord.FindAll(l => !l.Contains("beeper-led"));
            Assert.Equal(new[] { "auto-switching off", "M" + _Id + " reboot", "reboot all", "cleanup" }, record.GetRange(record.Count - 4, 4));
            // The driver let the scanners go: they are read afresh from the file.
            Assert.True(_Manager.IsMultipoint(dock));
        }
        [Fact]
        public void ConfigurationIsReadFromAnAttachedScanner()
        {
            // No plug-in is imported for the second scanner, SCNTZ-M9; the online-list checks
            // below rely on that.
            ScannerPlugInVersion plugin = TestPlugins.Import("SCNTA", "SCNTA-M1", "01.00", "SCNTAS00", TestPlugins.SampleParameters, "", "SPCI");
            RSMScanner rsm = Attach("<scanner model='SCNTA-M1' serial='A#' firmware='SCNTAS00'><attribute id='20011' datatype='S'>2.0</attribute>"
                + "<attribute id='1' datatype='B'>2</attribute><attribute id='2' datatype='F'>False</attribute>"
                + "<attribute id='300' datatype='W'>250</attribute><attribute id='45001' datatype='B'>1</attribute></scanner>"
                + "<scanner model='SCNTZ-M9' serial='Z#' firmware='SCNTZS00' />")[0];
            // Attaching already links the scanner to the imported plug-in of its model.
            Assert.Equal(plugin.FullNameEx, rsm.PlugIn.FullNameEx);

            Scanner config = _Manager.GetScanner(rsm);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Connected, config.State);
            // Values arrive as text: the byte 2 gives "2", the F value False gives "0", and the W
            // value 250 gives "250".
            Assert.Equal("2", config.RawParameterDictionary["1"].CurrentValue.Value);
            Assert.Equal("0", config.RawParameterDictionary["2"].CurrentValue.Value);
            Assert.Equal("250", config.RawParameterDictionary["300"].CurrentValue.Value);
            // Cable parameters (45000-49999) are never read from the scanner.
            Assert.Equal("0", config.RawParameterDictionary["45001"].CurrentValue.Value);
            // A plug-in without a name parameter gives the default name, which is written back to the scanner.
            Assert.Equal("Untitled_USB", config.ConfigName);
            // The default name travels back to the driver padded to 16 characters: "Untitled_USB"
            // plus four spaces.
            Assert.Equal("Untitled_USB    ", _Manager.RSMControl.GetLocalScanners()[0].ConfigName);

            Assert.Equal(plugin.PluginName, _Manager.GetSupportedPlugin(rsm).LatestPlugIn.PluginName);
            Dictionary<string, ScannerPlugIn> online = _Manager.GetOnlineScannerList();
            Assert.True(online[plugin.PluginName].LatestPlugIn.IsConnected);
            // A scanner without a local plug-in is listed under its model.
            Assert.False(online["SCNTZ-M9"].LatestPlugIn.IsAvailable);
            // Passing a plug-in limits the list to that single entry.
            Assert.Equal(new[] { plugin.PluginName }, _Manager.GetOnlineScannerList(plugin).Keys);

            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Equal, _Manager.RSMScannerCompatibility(rsm, config));
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Equal, _Manager.RSMScannerCompatibility(rsm, rsm.PlugIn));
            // Changing only the model turns the same configuration from Equal into Incompatible.
            rsm.Model = "SCNTZ-M9";
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Incompatible, _Manager.RSMScannerCompatibility(rsm, config));
        }

        [Fact]
        public void NameAndTextParametersAreReadFromAnAttachedScanner()
        {
            string texts = "<group name='NAMES' title='Names' ui-type='CATEGORY'>"
                + "<parameter id='616' title='Configuration name' ui-type='text' permission='R W P' value-type='S' data-type='S' default='' />"
                + "<parameter id='700' title='Site' ui-type='text' permission='R W P' value-type='S' data-type='S' default='' /></group>";
            TestPlugins.Import("SCNTD", "SCNTD-M1", "01.00", "SCNTDS00", TestPlugins.SampleParameters + texts);
            RSMScanner rsm = Attach("<scanner model='SCNTD-M1' serial='D#' firmware='SCNTDS00'><attribute id='20011' datatype='S'>2.0</attribute>"
                + "<attribute id='616' datatype='S'>Lane 7</attribute><attribute id='700' datatype='S'>North hall</attribute></scanner>")[0];

            // Both text parameters are read from the scanner: 616 becomes the ConfigName and 700
            // keeps its own value.
            Scanner config = _Manager.GetScanner(rsm);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Connected, config.State);
            Assert.Equal("Lane 7", config.ConfigName);
            Assert.Equal("North hall", config.RawParameterDictionary["700"].CurrentValue.Value);
        }

        [Fact]
        public void ScannersWithoutTheirOwnPluginBorrowOneWhoseFirmwareMatches()
        {
            // Two plug-ins for the model; the first (in name order) has firmware of another series.
            TestPlugins.Import("SCNTE", "SCNTE-M1", "01.00", "ZZZZZS00");
            TestPlugins.Import("SCNTF", "SCNTE-M1", "01.00", "SCNTES00");
            TestPlugins.Import("SCNTG", "SCNTG-M1", "01.00", "SCNTGS00");
            // Firmware that no plug-in names, but compares as equal to SCNTES00 / SCNTGS00.
            Attach("<scanner model='SCNTE-M1' serial='E#' firmware='SCNTEX00' /><scanner model='SCNTG-M1' serial='G#' firmware='SCNTGX00' />");

            // List keys are the plug-in name and model joined by "-". SCNTF, whose firmware series
            // matches the scanner's, is picked over SCNTE, even though SCNTE comes first by name.
            Dictionary<string, ScannerPlugIn> online = _Manager.GetOnlineScannerList();
            Assert.Contains("SCNTF-SCNTE-M1", online.Keys);
            Assert.DoesNotContain("SCNTE-SCNTE-M1", online.Keys);
            // The RSM version differs: the plug-in gives none, the scanner (not RSM 2) 1.
            Assert.Equal(GlobalEnumerations.CompatiblePluginVersionStates.EQUAL_IF_RSM, online["SCNTG-SCNTG-M1"].CompatiblePluginVersionState);
        }

        [Fact]
        public void ImageSettingsLoadForNowOrForGood()
        {
            TestPlugins.Import("SCNTB", "SCNTB-M1", "01.00", "SCNTBS00");
            RSMScanner rsm = Attach("<scanner model='SCNTB-M1' serial='B#' firmware='SCNTBS00'><attribute id='20011' datatype='S'>2.0</attribute>"
                + "<attribute id='1' datatype='B'>2</attribute><attribute id='300' datatype='W'>250</attribute></scanner>")[0];
            Scanner config = _Manager.GetScanner(rsm);
            config.RawParameterDictionary["300"].SetCurrentValue("400");
            config.RawParameterDictionary["1"].SetCurrentValue("0");

            // With false the image settings hold only until the next reboot, which brings back
            // 250. With true, below, 500 survives the reboot.
            Assert.Equal(RSMStatus.Success, _Manager.LoadImageSettings(rsm, config, false));
            Scanner read = _Manager.GetScanner(rsm);
            Assert.Equal("400", read.RawParameterDictionary["300"].CurrentValue.Value);
            // Only the image settings are loaded.
            Assert.Equal("2", read.RawParameterDictionary["1"].CurrentValue.Value);
            _Manager.RebootAllScanners();
            Assert.Equal("250", _Manager.GetScanner(rsm).RawParameterDictionary["300"].CurrentValue.Value);

            config.RawParameterDictionary["300"].SetCurrentValue("500");
            Assert.Equal(RSMStatus.Success, _Manager.LoadImageSettings(rsm, config, true));
            _Manager.RebootAllScanners();
            Assert.Equal("500", _Manager.GetScanner(rsm).RawParameterDictionary["300"].CurrentValue.Value);

            // Without its IMAGING group the configuration has no image settings to load, so the
            // call returns RSM_UNSUPPORTED_FUNCTION.
            config.RawParameterGroups.Remove("IMAGING");
            Assert.Equal(RSMStatus.RSM_UNSUPPORTED_FUNCTION, _Manager.LoadImageSettings(rsm, config, true));
        }

        [Fact]
        public void SerialScannerConfigurationIsReadAndSaved()
        {
            TestPlugins.Import("SCNTC", "SCNTC-M1", "01.00", "SCNTCS00");
            Attach("<serial-scanner firmware='SCNTCS00'><attribute id='1' datatype='B'>1</attribute>"
                + "<attribute id='45007' datatype='B'>13</attribute></serial-scanner>");
            // The serial scanner is described by firmware alone. GetSPCIPluginList gives the
            // candidate plug-ins, and the test picks SCNTC-SCNTC-M1 by FullName.
            SPCIScanner spci = new SPCIScanner { Firmware = "SCNTCS00" };
            List<ScannerPlugIn> plugins = _Manager.GetSPCIPluginList(spci);
            spci.PlugIn = plugins.Single(p => p.FullName == "SCNTC-SCNTC-M1").LatestPlugIn;

            Scanner config = _Manager.GetScanner(spci);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Connected, config.State);
            // A serial scanner's default name is "Untitled_RS232", just as "Untitled_USB" is the
            // default for the RSM scanner above.
            Assert.Equal("Untitled_RS232", config.ConfigName);
            Assert.Equal("1", config.RawParameterDictionary["1"].CurrentValue.Value);
            // A hex value shorter than four characters is a decimal byte.
            Assert.Equal("0x0D", config.RawParameterDictionary["45007"].CurrentValue.Value);
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Equal, _Manager.SPCIScannerCompatibility(spci, config));
            // The scanner was let go after the read, so it answers again.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Connected, _Manager.GetScanner(spci).State);

            // The path of the written file is returned, and its text holds parameter 45007 as an
            // id element.
            string saved = _Manager.SaveSPCIScannerConfiguration(config);
            Assert.Contains("<id>45007</id>", File.ReadAllText(saved));
            // The COM port list equals the system's port names in ordinal order.
            Assert.Equal(SerialPort.GetPortNames().OrderBy(port => port, StringComparer.Ordinal), _Manager.GetCOMPortList());

            spci.Firmware = "SCNTCS01";
            // Firmware that differs from the attached serial scanner's SCNTCS00 gets no answer,
            // and with no plug-in at all the read fails outright.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.NotResponding, _Manager.GetScanner(spci).State);
            spci.PlugIn = null;
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Failed, _Manager.GetScanner(spci).State);
        }

        [Fact]
        public void ScannersThatDoNotAnswerGiveTheirErrorCodes()
        {
            RSMScanner cordless = Attach(Cordless)[0];
            // A scanner that is not in the attached file, at the loopback address, gives
            // ScannerAttrib.
            RSMScanner gone = new RSMScanner("G" + _Id, cordless.Model, IPAddress.Loopback);
            Assert.Equal(RSMStatus.ScannerAttrib, _Manager.RefreshConfigName(ref gone));
            // A reply without the name attribute.
            Assert.Equal(RSMStatus.DataUnknown, _Manager.RefreshConfigName(ref cordless));
            // Neither the plain cordless scanner nor the unknown one counts as multipoint.
            Assert.False(_Manager.IsMultipoint(cordless));
            Assert.False(_Manager.IsMultipoint(gone));
            RSMScanner oldest;
            // An empty list has no oldest scanner, so the call returns false.
            Assert.False(_Manager.CompareRSMScanners(new List<RSMScanner>(), out oldest));
        }
    }
}
