using System.Xml;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using NGSolutionGlobals;
using NGScannerCommunication;
using NGSMSPackage;
using NGReporter;
using NGWebServiceManager;
using NGPluginManager;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class StatItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string DisplayValue { get; set; }
        public object CurrentValue { get; set; }
    }

    public class StatScanner
    {
        public StatScanner() { }
        public ScannerPlugInVersion Plugin { get; set; }
        public RSMScanner Scanner { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigName { get; set; }
        public string FirmwareDisplayName { get; set; }
        public string Filename { get; set; }
        public string Notes { get; set; }
        public bool IsSavedToPC { get; set; }
        public DateTime TimeStamp { get; set; }
        public Dictionary<string, StatItem> Statistics { get; set; }
    }

    public class ScannerFileItem
    {
        public ScannerFileItem(string file, GlobalEnumerations.FileTypes fileType, ScannerPlugInVersion plugin, string model, string serialNumber) { }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public ScannerPlugInVersion Plugin { get; set; }
        public bool FileAvailable { get; set; }
        public GlobalEnumerations.FileTypes FileTypes { get; set; }
        public string Firmware { get; set; }
        public string FirmwareDisplayName { get; set; }
        public string ConfigName { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    public class StatisticsReportData
    {
        public StatScanner StatScanner { get; set; }
        public string TimeStamp { get; set; }
        public object StatData { get; set; }
        public object ExpList { get; set; }
    }
}
