using System.Collections.Generic;
using System.Text;

namespace NGReporter
{
    /// <summary>
    /// The data-view report: the scanner and session, then one row per scanned item (time, type,
    /// length, mode, data) and the images scanned.
    /// </summary>
    public class DataViewReport : Report
    {
        private DataViewReportInfo _Info = new DataViewReportInfo();

        /// <summary>True to show control characters of the data as &lt;CR&gt;, &lt;0x1D&gt;...; otherwise they are left out.</summary>
        public bool DisplaySpecialChars { get; set; }

        /// <summary>Loads the report's titles.</summary>
        public void InitDataViewReport()
        {
            InitReport("data-view-report");
        }

        /// <summary>The report's data, to be filled by the caller.</summary>
        public DataViewReportInfo GetDataReportViewInfo()
        {
            return _Info;
        }

        /// <summary>The data the report prints.</summary>
        public void SetDataViewReportInfo(DataViewReportInfo info)
        {
            _Info = info;
        }

        protected override void BuildContent()
        {
            _InfoLines.Clear();
            _TableRows.Clear();
            _Barcodes.Clear();
            _TableHeader = new string[] { "Time", "Type", "Description", "Length", "Mode", "Data", "Raw data" };
            _ScannerBitmap = (_Summary == null) ? null : _Summary.ScannerBitmapObject;
            _FooterBitmap = (_Summary == null) ? null : _Summary.FooterBitmapObject;
            AddInfo("Printed", (_Summary == null) ? null : _Summary.FilePrintDate);
            AddInfo("Model", _Info.ModelNumber);
            AddInfo("Serial number", _Info.SerialNumber);
            AddInfo("Configuration", _Info.ConfigName);
            AddInfo("Firmware", _Info.FirmwareVersion);
            AddInfo("Plug-in", _Info.PlugInName);
            AddInfo("Report type", _Info.ReportType);
            AddInfo("Mode", _Info.Mode);
            AddInfo("Session start", _Info.SessionStart);
            AddInfo("Total scans", _Info.TotalScans.ToString());
            foreach (DataViewInfo item in _Info.DataVieItemList)
            {
                _TableRows.Add(new string[] { item.ItemTime, item.ItemType, item.ItemTypeDesc, item.ItemLength.ToString(), item.ItemMode,
                    ShowData(item.SanDataOutput), ShowData(item.RawData) });
                if (item.ImageData != null)
                {
                    ReportBarcode image = new ReportBarcode();
                    image.Image = item.ImageData;
                    image.Caption = item.ItemTime + " " + item.ItemTypeDesc;
                    _Barcodes.Add(image);
                }
            }
        }

        private string ShowData(string data)
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in data ?? "")
            {
                if (c >= 32 && c != 127)
                {
                    text.Append(c);
                }
                else if (DisplaySpecialChars)
                {
                    text.Append(c == '\r' ? "<CR>" : c == '\n' ? "<LF>" : c == '\t' ? "<TAB>" : "<0x" + ((int)c).ToString("X2") + ">");
                }
            }
            return text.ToString();
        }
    }

    /// <summary>The scanner, session and items of a data-view report.</summary>
    public class DataViewReportInfo
    {
        private List<DataViewInfo> _DataVieItemList = new List<DataViewInfo>();

        public string ModelNumber { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigName { get; set; }
        public string FirmwareVersion { get; set; }
        public string PlugInName { get; set; }
        public string ReportType { get; set; }
        public string Mode { get; set; }
        public string SessionStart { get; set; }
        public int TotalScans { get; set; }

        public List<DataViewInfo> DataVieItemList
        {
            get { return _DataVieItemList; }
        }
    }

    /// <summary>One scanned item of the data view; ImageData is an image (BitmapSource or stream) or null.</summary>
    public class DataViewInfo
    {
        public string ItemTime { get; set; }
        public string ItemType { get; set; }
        public string ItemTypeDesc { get; set; }
        public int ItemLength { get; set; }
        public string ItemMode { get; set; }
        public string SanDataOutput { get; set; }
        public string RawData { get; set; }
        public object ImageData { get; set; }
    }
}
