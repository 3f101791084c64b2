using System;
using System.Collections.Generic;

namespace NGReporter
{
    /// <summary>The report of a staging session: session lines and every staged scanner.</summary>
    public class StagingReport : Report
    {
        private StagingReportInfo _Info = new StagingReportInfo();
        private SummaryReportInfo _Summary;

        public StagingReport()
        {
            CSVTitleRowVisable = true;
        }

        public bool CSVTitleRowVisable { get; set; }

        public void InitStagingReport()
        {
            InitReport("staging-report");
        }

        public StagingReportInfo GetStagingReportInfo()
        {
            return _Info;
        }

        public void SetStagingReportInfo(StagingReportInfo info)
        {
            _Info = info;
        }

        public void SetSummaryInfo(SummaryReportInfo info)
        {
            _Summary = info;
        }

        public void setResourceInfo(ResourceInfo info)
        {
            SetResourceInfo(info);
        }

        /// <summary>Writes the scanners as CSV, with the title row when CSVTitleRowVisable.</summary>
        public void SaveCSVReport(string fileName)
        {
            WriteCsv(fileName, CSVTitleRowVisable);
        }

        protected override void BuildContent()
        {
            SetStagingRows(_Info, _Summary, "Family", "Host", "Serial number", "Model", "Date/time", "Manufactured",
                "E-programmed", "Firmware", "Configuration", "Config version", "Activity", "Status");
        }
    }

    /// <summary>The list of the scanners of a staging flash drive.</summary>
    public class StagingScannerListReport : Report
    {
        private StagingReportInfo _Info = new StagingReportInfo();
        private SummaryReportInfo _Summary;

        public StagingScannerListReport()
        {
            CSVTitleRowVisable = true;
        }

        public bool CSVTitleRowVisable { get; set; }

        public void InitScannerListReport()
        {
            InitReport("staging-scanner-list-report");
        }

        public StagingReportInfo GetStagingReportInfo()
        {
            return _Info;
        }

        public void SetStagingReportInfo(StagingReportInfo info)
        {
            _Info = info;
        }

        public void SetSummaryInfo(SummaryReportInfo info)
        {
            _Summary = info;
        }

        public void SaveCSVReport(string fileName)
        {
            WriteCsv(fileName, CSVTitleRowVisable);
        }

        protected override void BuildContent()
        {
            SetStagingRows(_Info, _Summary, "Family", "Serial number", "Model", "Date/time", "Firmware", "Configuration",
                "Config version", "Activity", "Status");
        }
    }

    /// <summary>
    /// The list of the attached (online) or of the known but detached (offline) scanners; the
    /// offline list has no activity or status columns.
    /// </summary>
    public class StagingOnlineScannerListReport : Report
    {
        private static readonly string[] _OnlineColumns = { "Family", "Serial number", "Model", "Manufactured", "E-programmed",
            "Firmware", "Configuration", "Config version", "Activity", "Status" };
        private static readonly string[] _OfflineColumns = { "Family", "Serial number", "Model", "Manufactured", "E-programmed",
            "Firmware", "Configuration", "Config version" };

        private StagingReportInfo _Info = new StagingReportInfo();
        private SummaryReportInfo _Summary;
        private bool _OfflineCsv;

        public StagingOnlineScannerListReport(bool isOnlineList)
        {
            IsOnlineList = isOnlineList;
            CSVTitleRowVisable = true;
        }

        public bool IsOnlineList { get; set; }
        public bool CSVTitleRowVisable { get; set; }

        public void InitScannerListReport()
        {
            InitReport(IsOnlineList ? "online-scanner-list-report" : "offline-scanner-list-report");
        }

        public StagingReportInfo GetStagingReportInfo()
        {
            return _Info;
        }

        public void SetStagingReportInfo(StagingReportInfo info)
        {
            _Info = info;
        }

        public void SetSummaryInfo(SummaryReportInfo info)
        {
            _Summary = info;
        }

        /// <summary>Writes the list as CSV in the columns of this list.</summary>
        public void SaveCSVReport(string fileName)
        {
            WriteCsv(fileName, CSVTitleRowVisable);
        }

        /// <summary>Writes the list as CSV in the offline list's columns.</summary>
        public void SaveOfflineCSVReport(string fileName)
        {
            _OfflineCsv = true;
            try
            {
                WriteCsv(fileName, CSVTitleRowVisable);
            }
            finally
            {
                _OfflineCsv = false;
            }
        }

        protected override void BuildContent()
        {
            SetStagingRows(_Info, _Summary, (IsOnlineList && !_OfflineCsv) ? _OnlineColumns : _OfflineColumns);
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
        public ScannerStagingInfo()
        {
        }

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
