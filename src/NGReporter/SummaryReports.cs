using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>The parameter summary of a configuration: summary block and a parameter table.</summary>
    public class SummaryReport : Report
    {
        private Scanner _Scanner;

        /// <summary>True to list only the parameters whose value is not the default.</summary>
        public bool OnlyChangedParams { get; set; }

        /// <summary>Loads the report's titles.</summary>
        public void InitSummaryReport()
        {
            InitReport("summary-report");
        }

        /// <summary>The scanner whose parameters the report lists.</summary>
        public void SetParamInfo(Scanner scanner)
        {
            _Scanner = scanner;
        }

        protected override void BuildContent()
        {
            SetSummaryLines(_Summary);
            SetParameterRows(_Scanner, OnlyChangedParams);
        }
    }

    /// <summary>The report of an SMS package's configuration: summary block and every parameter.</summary>
    public class SMSReport : Report
    {
        private Scanner _Scanner;

        /// <summary>Loads the report's titles.</summary>
        public void InitSMSReport()
        {
            InitReport("sms-report");
        }

        /// <summary>The scanner whose parameters the report lists.</summary>
        public void SetParamInfo(Scanner scanner)
        {
            _Scanner = scanner;
        }

        protected override void BuildContent()
        {
            SetSummaryLines(_Summary);
            SetParameterRows(_Scanner, false);
        }
    }

    /// <summary>The driver's-licence parsing report: summary block, parsing choices and the rules.</summary>
    public class DLParsingReport : Report
    {
        private DLParsingReportInfo _Info;
        private List<string[]> _Rules = new List<string[]>();

        /// <summary>Loads the report's titles.</summary>
        public void InitDLParsingReport()
        {
            InitReport("dl-parsing-report");
        }

        /// <summary>The summary block and parsing choices the report prints.</summary>
        public void SetDLParsingInfo(DLParsingReportInfo info)
        {
            _Info = info;
        }

        /// <summary>Lists the scanner's parsing rules.</summary>
        public void SetParamInfo(Scanner scanner)
        {
            _Rules.Clear();
            if (scanner != null && scanner.DLParsingParameterCat != null && scanner.DLParsingParameterCat.Rules != null)
            {
                foreach (DLParsingRule rule in scanner.DLParsingParameterCat.Rules)
                {
                    _Rules.Add(new string[] { rule.RuleName });
                }
            }
        }

        protected override void BuildContent()
        {
            SetSummaryLines(_Info);
            if (_Info != null)
            {
                AddInfo("Parsing rule", _Info.DLParsingRuleName);
                if (_Info.DLParsingDateFormatSupported)
                {
                    AddInfo("Date format", _Info.DLParsingDateFormat);
                }
                if (_Info.DLParsingGenderFormatSupported)
                {
                    AddInfo("Gender format", _Info.DLParsingGenderFormat);
                }
            }
            _TableHeader = new string[] { "Rules" };
            _TableRows.Clear();
            _TableRows.AddRange(_Rules);
        }
    }

    /// <summary>The bi-optic scanner report: summary block and every parameter.</summary>
    public class BiOpticReport : Report
    {
        private Scanner _Scanner;

        /// <summary>Loads the report's titles.</summary>
        public void InitBiOpticReport()
        {
            InitReport("bioptic-report");
        }

        /// <summary>The summary block the report prints.</summary>
        public void SetBiOpticReportInfo(BiOpticReportInfo info)
        {
            SetSummaryInfo(info);
        }

        /// <summary>The scanner whose parameters the report lists.</summary>
        public void SetParamInfo(Scanner scanner)
        {
            _Scanner = scanner;
        }

        protected override void BuildContent()
        {
            SetSummaryLines(_Summary);
            SetParameterRows(_Scanner, false);
        }
    }

    /// <summary>The statistics report of a scanner: its details and one row per statistic.</summary>
    public class StatisticsReport : Report
    {
        private StatisticsReportInfo _Info;
        private StatScanner _Scanner;

        /// <summary>Loads the report's titles.</summary>
        public void InitStatisticsReport()
        {
            InitReport("statistics-report");
        }

        /// <summary>The scanner details the report prints.</summary>
        public void SetStatisticsInfo(StatisticsReportInfo info)
        {
            _Info = info;
        }

        /// <summary>The scanner whose statistics the report lists.</summary>
        public void SetParamInfo(StatScanner scanner)
        {
            _Scanner = scanner;
        }

        /// <summary>The pages of the statistics of the scanner given.</summary>
        public FixedDocument GenerateStatFixedDocumentReport(StatScanner scanner)
        {
            SetParamInfo(scanner);
            return GenerateFixedDocumentReport();
        }

        /// <summary>Details, then the statistics (name, value) and the entries of the exception list.</summary>
        protected override void BuildContent()
        {
            _InfoLines.Clear();
            _TableHeader = new string[] { "Statistic", "Value" };
            _TableRows.Clear();
            if (_Info != null)
            {
                AddInfo("Scanner", _Info.ScannerName);
                AddInfo("Model", _Info.ModelNumber);
                AddInfo("Serial number", _Info.SerialNumber);
                AddInfo("Firmware", _Info.Firmware);
                AddInfo("Plug-in", _Info.PlugInName);
                AddInfo("File", _Info.WindowsFileName);
                AddInfo("Time stamp", _Info.TimeStamp);
                AddInfo("Notes", _Info.Notes);
                _ScannerBitmap = _Info.ScannerBitmapObject;
                _FooterBitmap = _Info.FooterBitmapObject;
            }
            if (_Scanner != null && _Scanner.Statistics != null)
            {
                foreach (StatItem item in _Scanner.Statistics.Values)
                {
                    _TableRows.Add(new string[] { item.Name, item.DisplayValue });
                }
            }
            if (_Info != null && _Info.ExpList is IEnumerable && !(_Info.ExpList is string))
            {
                foreach (object entry in (IEnumerable)_Info.ExpList)
                {
                    _TableRows.Add(new string[] { "Exception", Convert.ToString(entry) });
                }
            }
        }
    }

    /// <summary>The summary block of a configuration report; pictures are kept as object.</summary>
    public class SummaryReportInfo
    {
        private object _ScannerBitmap;
        private object _FooterBitmap;

        public string ScannerName { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigFileName { get; set; }
        public string FileVersion { get; set; }
        public string FilePrintDate { get; set; }
        public string FileModifyDate { get; set; }
        public string FirmwareVersion { get; set; }
        public string WindowsFileName { get; set; }
        public string PlugInName { get; set; }
        public string Notes { get; set; }

        public BitmapSource ScannerBitmap
        {
            get { return (BitmapSource)_ScannerBitmap; }
            set { _ScannerBitmap = value; }
        }

        public BitmapSource FooterBitmap
        {
            get { return (BitmapSource)_FooterBitmap; }
            set { _FooterBitmap = value; }
        }

        internal object ScannerBitmapObject
        {
            get { return _ScannerBitmap; }
        }

        internal object FooterBitmapObject
        {
            get { return _FooterBitmap; }
        }
    }

    /// <summary>The summary block of an SMS package report.</summary>
    public class SMSReportInfo : SummaryReportInfo
    {
    }

    /// <summary>The summary block of a bi-optic report.</summary>
    public class BiOpticReportInfo : SummaryReportInfo
    {
    }

    /// <summary>The summary block of a driver's-licence parsing report with its parsing choices.</summary>
    public class DLParsingReportInfo : SummaryReportInfo
    {
        public bool DLParsingDateFormatSupported { get; set; }
        public bool DLParsingGenderFormatSupported { get; set; }
        public string DLParsingRuleName { get; set; }
        public string DLParsingDateFormat { get; set; }
        public string DLParsingGenderFormat { get; set; }
    }

    /// <summary>The details of a statistics report: the summary block's fields and the statistics' own.</summary>
    public class StatisticsReportInfo : SummaryReportInfo
    {
        public string ModelNumber { get; set; }
        public string Firmware { get; set; }
        public string TimeStamp { get; set; }
        public object StatData { get; set; }
        public object ExpList { get; set; }
    }
}
