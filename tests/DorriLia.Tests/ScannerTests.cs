using System;
using System.Collections.Generic;
using System.IO;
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
        const string Setting = "/appconfig/settings/preference/scanner-stand-in/attached-scanners-file";
        readonly ApplicationManager _Manager = TestSetup.Manager;
        readonly string _Id = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        public void Dispose()
        {
            _Manager.Resources.SetSettingNode(Setting, "AttachedScanners.xml");
        }

        /// <summary>Attaches the scanners of the xml ("#" in serials becomes this test's id).</summary>
        List<RSMScanner> Attach(string scanners)
        {
            string file = Path.Combine(TestSetup.NewFolder(), "attached.xml");
            File.WriteAllText(file, "<attached-scanners>" + scanners.Replace("#", _Id) + "</attached-scanners>");
            Assert.True(_Manager.Resources.SetSettingNode(Setting, file));
            return _Manager.RSMControl.GetLocalScanners();
        }

        /// <summary>Waits up to five seconds for a record line of the stand-in.</summary>
        bool Recorded(string line)
        {
            for (int i = 0; i < 50; i++)
            {
                if (_Manager.RSMControl.CallRecord.Contains(line))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        const string Base = "<scanner model='DS6878-SR20007WR' serial='B#' firmware='PAABLS00-005-R05' bluetooth-state='1'>"
            + "<property name='DeviceClass'>Cordless Base</property><attribute id='20011' datatype='S'>2.0</attribute>"
            + "<attribute id='616' datatype='S'>Dock 1</attribute><attribute id='538' datatype='F'>True</attribute></scanner>";
        const string Cordless = "<scanner model='LS4278-SR20007ZZR' serial='C#' firmware='PAAAAS00-001'>"
            + "<property name='DeviceClass'>Cordless Scanner</property></scanner>";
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
            Assert.Contains("B" + _Id + " beeper-led 61,70 100ms", _Manager.RSMControl.CallRecord);

            Assert.False(_Manager.IsBluetoothScanner(dock));
            Assert.True(_Manager.IsBluetoothScanner(cordless));
            Assert.True(_Manager.IsSlowScanner(slow));
            _Manager.SetRSMScannerStateSync(cordless, GlobalEnumerations.RSMScannerStates.Idle);
            Assert.Contains("C" + _Id + " beeper-led 63,68,61,70 1000ms", _Manager.RSMControl.CallRecord);
            _Manager.SetRSMScannerStateSync(slow, GlobalEnumerations.RSMScannerStates.Firmware);
            Assert.Contains("M" + _Id + " beeper-led 9,7,5 10ms", _Manager.RSMControl.CallRecord);
            _Manager.SetRSMScannerStateAsync(dock, GlobalEnumerations.RSMScannerStates.Testing);
            Assert.True(Recorded("B" + _Id + " beeper-led 65 10ms"));

            Assert.True(_Manager.IsMultipoint(dock));
            Assert.True(_Manager.IsBluetoothScannersFirmwareDownloadReady(scanners));
            Assert.False(_Manager.IsMultipoint(dock));

            _Manager.SetConfigName("Lane 4", dock);
            Assert.Equal(RSMStatus.Success, _Manager.RefreshConfigName(ref dock));
            Assert.StartsWith("Lane 4", dock.ConfigName);
            Assert.Equal(dock.ConfigName, _Manager.RSMControl.GetLocalScanners()[0].ConfigName);

            RSMScanner oldest;
            Assert.True(_Manager.CompareRSMScanners(new List<RSMScanner> { slow }, out oldest));
            Assert.Same(slow, oldest);
            // A base without a paired scanner needs a plug-in in the repository.
            Assert.False(_Manager.CompareRSMScanners(scanners, out oldest));
        }

        [Fact]
        public void SessionRebootsTracksViewsAndCleansUp()
        {
            List<RSMScanner> scanners = Attach(Base + Slow);
            RSMScanner dock = scanners[0], slow = scanners[1];
            ScannerEx dockRow = new ScannerEx { Model = dock.Model, SerialNumber = dock.SerialNumber, Scanner = dock, ActionMessage = "Idle" };
            ScannerEx slowRow = new ScannerEx { Model = slow.Model, SerialNumber = slow.SerialNumber, Scanner = slow, ActionMessage = "Updating firmware: " };
            FindMultipleScannerData data = new FindMultipleScannerData();
            data.OnlineScannerList.Add(dockRow);
            data.OnlineScannerList.Add(slowRow);
            _Manager.SetDSLData(data);
            Assert.True(_Manager.IsScannerBusy(slow.Model, " " + slow.SerialNumber));
            Assert.False(_Manager.IsScannerBusy(dock.Model, dock.SerialNumber));
            Assert.False(_Manager.IsScannerBusy(dock.Model, "X" + _Id));

            _Manager.SetDataViewSelectedScanner(dockRow);
            Assert.True(_Manager.IsSelectedInDataView(new ScannerEx { Model = dock.Model, SerialNumber = dock.SerialNumber }));
            Assert.False(_Manager.IsSelectedInDataView(slowRow));
            _Manager.ReleaseDataViewScanner();
            Assert.False(_Manager.IsSelectedInDataView(dockRow));
            _Manager.SetStatsViewSelectedScanner(dockRow);
            _Manager.SetStatsViewSelectedScanner(slowRow);
            _Manager.ReleaseStatsViewScanner(dock);
            Assert.False(_Manager.IsSelectedInStatsView(dockRow));
            Assert.True(_Manager.IsSelectedInStatsView(slowRow));
            _Manager.ReleaseStatsViewScanner(slow);

            // A reboot drops what was written for the time being; a scanner downloading firmware is rebooted on its own first.
            _Manager.DisableMultipoint(dock, false);
            _Manager.RebootAllScanners();
            List<string> record = _Manager.RSMControl.CallRecord;
            Assert.Equal(new[] { "M" + _Id + " reboot", "reboot all" }, record.GetRange(record.Count - 2, 2));
            Assert.True(_Manager.IsMultipoint(dock));

            _Manager.DisableMultipoint(dock, true);
            _Manager.RebootAllScanners();
            Assert.False(_Manager.IsMultipoint(dock));

            _Manager.CleanUp();
            record = _Manager.RSMControl.CallRecord;
            Assert.Equal(new[] { "auto-switching off", "M" + _Id + " reboot", "reboot all", "cleanup" }, record.GetRange(record.Count - 4, 4));
            // The driver let the scanners go: they are read afresh from the file.
            Assert.True(_Manager.IsMultipoint(dock));
        }
    }
}
