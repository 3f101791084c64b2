using System;
using System.Collections.Generic;
using System.IO;

namespace NGSolutionGlobals
{
    /// <summary>
    /// One statistic of a scanner: attribute id, title and value.
    /// </summary>
    public class StatItem
    {
        /// <summary>Attribute id of the statistic.</summary>
        public string ID { get; set; }
        /// <summary>Title from the statistics definitions.</summary>
        public string Name { get; set; }
        /// <summary>Value as shown and exported.</summary>
        public string DisplayValue { get; set; }
        /// <summary>Value as read from the scanner or file.</summary>
        public object CurrentValue { get; set; }
    }

    /// <summary>
    /// Statistics of one scanner, read from an attached scanner or from a statistics file.
    /// </summary>
    public class StatScanner
    {
        /// <summary>Creates a scanner with no statistics.</summary>
        public StatScanner()
        {
            Statistics = new Dictionary<string, StatItem>();
        }

        /// <summary>Plug-in of the scanner.</summary>
        public ScannerPlugInVersion Plugin { get; set; }
        /// <summary>Attached scanner the statistics are read from, null for a file.</summary>
        public RSMScanner Scanner { get; set; }
        /// <summary>Scanner model.</summary>
        public string Model { get; set; }
        /// <summary>Scanner serial number.</summary>
        public string SerialNumber { get; set; }
        /// <summary>Configuration name of the scanner.</summary>
        public string ConfigName { get; set; }
        /// <summary>Firmware as displayed.</summary>
        public string FirmwareDisplayName { get; set; }
        /// <summary>Statistics file, if any.</summary>
        public string Filename { get; set; }
        /// <summary>User notes saved with the statistics.</summary>
        public string Notes { get; set; }
        /// <summary>True when the statistics come from a file saved on this PC.</summary>
        public bool IsSavedToPC { get; set; }
        /// <summary>When the statistics were read from the scanner.</summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>Statistics by attribute id.</summary>
        public Dictionary<string, StatItem> Statistics { get; private set; }
    }

    /// <summary>
    /// Information read from a .scnstc, .stgstc or .stgcfg file.
    /// </summary>
    public class ScannerFileItem
    {
        /// <summary>Describes the file; FileAvailable tells whether it exists.</summary>
        public ScannerFileItem(string file, GlobalEnumerations.FileTypes fileType, ScannerPlugInVersion plugin, string model, string serialNumber)
        {
            FileAvailable = File.Exists(file);
            FileTypes = fileType;
            Plugin = plugin;
            Model = model;
            SerialNumber = serialNumber;
        }

        /// <summary>Scanner model.</summary>
        public string Model { get; private set; }
        /// <summary>Scanner serial number.</summary>
        public string SerialNumber { get; private set; }
        /// <summary>Plug-in for the model and firmware.</summary>
        public ScannerPlugInVersion Plugin { get; private set; }
        /// <summary>True when the file exists.</summary>
        public bool FileAvailable { get; private set; }
        /// <summary>Type of the file.</summary>
        public GlobalEnumerations.FileTypes FileTypes { get; private set; }
        /// <summary>Firmware named in the file.</summary>
        public string Firmware { get; set; }
        /// <summary>Firmware as displayed.</summary>
        public string FirmwareDisplayName { get; set; }
        /// <summary>Configuration name in the file.</summary>
        public string ConfigName { get; set; }
        /// <summary>Time stamp in the file.</summary>
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// Input of the statistics report.
    /// </summary>
    public class StatisticsReportData
    {
        /// <summary>Scanner whose statistics are reported.</summary>
        public StatScanner StatScanner { get; set; }
        /// <summary>Time stamp shown on the report.</summary>
        public string TimeStamp { get; set; }
        /// <summary>Statistics data shown on the report.</summary>
        public object StatData { get; set; }
        /// <summary>Expanded groups shown on the report.</summary>
        public object ExpList { get; set; }
    }
}
