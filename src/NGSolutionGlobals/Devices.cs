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
    public class RSMScanner
    {
        public RSMScanner(string serialNumber, string model, IPAddress hostAddress) { }
        public int Id { get; set; }
        public int ParentScannerID { get; set; }
        public string Model { get; set; }
        public string SecondaryModel { get; set; }
        public string SerialNumber { get; set; }
        public string Firmware { get; set; }
        public string SecondaryFirmware { get; set; }
        public string ConfigName { get; set; }
        public string ConfigFileVersion { get; set; }
        public string DateTimeStamp { get; set; }
        public string DateOfManufacture { get; set; }
        public string DateofEProgramming { get; set; }
        public string Activity { get; set; }
        public string Status { get; set; }
        public IPAddress HostIPAddress { get; set; }
        public bool IsRSM2 { get; set; }
        public int BluetoothState { get; set; }
        public Dictionary<string, string> Properties { get; set; }
        public ScannerPlugInVersion PlugIn { get; set; }
        public ScannerPlugInVersion LatestPlugIn { get; set; }
        public static class BluetoothStates
        {
            public const int Base = 1;
        }

    }

    public class SPCIScanner
    {
        public ScannerPlugInVersion PlugIn { get; set; }
        public string Firmware { get; set; }
        public string ConfigName { get; set; }
        public string ConfigFileVersion { get; set; }
        public string DateTimeStamp { get; set; }
        public string DateOfManufacture { get; set; }
        public string DateofEProgramming { get; set; }
        public string Activity { get; set; }
        public string Status { get; set; }
    }

    public class ScannerEx
    {
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigurationName { get; set; }
        public string Firmware { get; set; }
        public string ActionMessage { get; set; }
        public RSMScanner Scanner { get; set; }
    }

    public class FindMultipleScannerData
    {
        public IList<ScannerEx> OnlineScannerList { get; set; }
    }
}
