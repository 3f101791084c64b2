using System.Collections.Generic;

namespace NGReporter
{
    /// <summary>
    /// The report of a staging session: session lines and one row per staged scanner in the
    /// report's columns (Family, Host, Serial number, Model, Date/time, Manufactured, E-programmed,
    /// Firmware, Configuration, Config version, Activity, Status).
    /// </summary>
    public class StagingReport : Report
    {
        private StagingReportInfo _Info = new StagingReportInfo();
        /// <summary>The columns of the table, in order.</summary>
        protected string[] _Columns = { "Family", "Host", "Serial number", "Model", "Date/time", "Manufactured",
            "E-programmed", "Firmware", "Configuration", "Config version", "Activity", "Status" };

        /// <summary>Loads the report's titles.</summary>
        public void InitStagingReport()
        {
            InitReport("staging-report");
        }

        /// <summary>The report's data, to be filled by the caller.</summary>
        public StagingReportInfo GetStagingReportInfo()
        {
            return _Info;
        }

        /// <summary>The data the report prints.</summary>
        public void SetStagingReportInfo(StagingReportInfo info)
        {
            _Info = info;
        }

        /// <summary>Replaces the header and footer resources.</summary>
        public void setResourceInfo(ResourceInfo info)
        {
            SetResourceInfo(info);
        }

        protected override void BuildContent()
        {
            _InfoLines.Clear();
            _TableHeader = _Columns;
            _TableRows.Clear();
            AddInfo("Printed", (_Summary == null) ? null : _Summary.FilePrintDate);
            _FooterBitmap = (_Summary == null) ? null : _Summary.FooterBitmapObject;
            if (_Info == null)
            {
                return;
            }
            AddInfo("Session start", (_Info.SessionStartDate + " " + _Info.SessionStart).Trim());
            AddInfo("Session end", (_Info.SessionEndDate + " " + _Info.SessionEnd).Trim());
            AddInfo("Scanners", _Info.scannerCnt.ToString());
            AddInfo("Errors", _Info.errors);
            AddInfo("Filter", _Info.Filter);
            foreach (ScannerStagingInfo scanner in _Info.StagingScannerList)
            {
                string[] row = new string[_Columns.Length];
                for (int i = 0; i < _Columns.Length; i++)
                {
                    switch (_Columns[i])
                    {
                        case "Family": row[i] = scanner.scannerFamily; break;
                        case "Host": row[i] = scanner.HostName; break;
                        case "Serial number": row[i] = scanner.serialNumber; break;
                        case "Model": row[i] = scanner.modelNumber; break;
                        case "Date/time": row[i] = scanner.DateTimeStamp; break;
                        case "Manufactured": row[i] = scanner.DateofManufacture; break;
                        case "E-programmed": row[i] = scanner.DateofEProg; break;
                        case "Firmware": row[i] = scanner.FirmwareVersion; break;
                        case "Configuration": row[i] = scanner.ConfigFileName; break;
                        case "Config version": row[i] = scanner.ConfigFileVersion; break;
                        case "Activity": row[i] = scanner.Activity; break;
                        default: row[i] = scanner.Status; break;
                    }
                }
                _TableRows.Add(row);
            }
        }
    }

    /// <summary>The list of the scanners of a staging flash drive.</summary>
    public class StagingScannerListReport : StagingReport
    {
        public StagingScannerListReport()
        {
            _Columns = new string[] { "Family", "Serial number", "Model", "Date/time", "Firmware", "Configuration",
                "Config version", "Activity", "Status" };
        }

        /// <summary>Loads the report's titles.</summary>
        public void InitScannerListReport()
        {
            InitReport("staging-scanner-list-report");
        }
    }

    /// <summary>
    /// The list of the attached (online) or of the known but detached (offline) scanners; the
    /// offline list has no activity or status columns.
    /// </summary>
    public class StagingOnlineScannerListReport : StagingReport
    {
        private static readonly string[] _OnlineColumns = { "Family", "Serial number", "Model", "Manufactured", "E-programmed",
            "Firmware", "Configuration", "Config version", "Activity", "Status" };
        private static readonly string[] _OfflineColumns = { "Family", "Serial number", "Model", "Manufactured", "E-programmed",
            "Firmware", "Configuration", "Config version" };

        public StagingOnlineScannerListReport(bool isOnlineList)
        {
            IsOnlineList = isOnlineList;
        }

        public bool IsOnlineList { get; set; }

        /// <summary>Loads the report's titles.</summary>
        public void InitScannerListReport()
        {
            InitReport(IsOnlineList ? "online-scanner-list-report" : "offline-scanner-list-report");
        }

        /// <summary>Writes the list as CSV in the offline list's columns.</summary>
        public void SaveOfflineCSVReport(string fileName)
        {
            bool online = IsOnlineList;
            IsOnlineList = false;
            try
            {
                SaveCSVReport(fileName);
            }
            finally
            {
                IsOnlineList = online;
            }
        }

        protected override void BuildContent()
        {
            _Columns = IsOnlineList ? _OnlineColumns : _OfflineColumns;
            base.BuildContent();
        }
    }

    /// <summary>The session and scanners of a staging report.</summary>
    public class StagingReportInfo
    {
        private List<ScannerStagingInfo> _StagingScannerList = new List<ScannerStagingInfo>();

        public List<ScannerStagingInfo> StagingScannerList
        {
            get { return _StagingScannerList; }
        }

        public int scannerCnt { get; set; }
        public string SessionStart { get; set; }
        public string SessionStartDate { get; set; }
        public string SessionEnd { get; set; }
        public string SessionEndDate { get; set; }
        public string errors { get; set; }
        public string Filter { get; set; }
    }

    /// <summary>One scanner of a staging report.</summary>
    public class ScannerStagingInfo
    {
        public string scannerFamily { get; set; }
        public string HostName { get; set; }
        public string serialNumber { get; set; }
        public string modelNumber { get; set; }
        public string DateTimeStamp { get; set; }
        public string DateofManufacture { get; set; }
        public string DateofEProg { get; set; }
        public string FirmwareVersion { get; set; }
        public string ConfigFileName { get; set; }
        public string ConfigFileVersion { get; set; }
        public string Activity { get; set; }
        public string Status { get; set; }
    }
}
