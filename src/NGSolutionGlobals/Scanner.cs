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
    public class Scanner
    {
        public Scanner() { }
        public Scanner(string a, string b, string c) { }
        public GlobalEnumerations.ScannerObjectStates State { get; set; }
        public GlobalEnumerations.PluginStates PluginState { get; set; }
        public ScannerPlugInVersion Plugin { get; set; }
        public string Family { get; set; }
        public string ConfigName { get; set; }
        public string ConfigFileName { get; set; }
        public string ConfigFileVersion { get; set; }
        public DateTime ConfigFileModifiedDate { get; set; }
        public string Notes { get; set; }
        public string RSMBatchSize { get; set; }
        public string RebootDefaultCable { get; set; }
        public bool IsCableSettingChanged { get; set; }
        public Dictionary<int, string> ConfiguredCables { get; set; }
        public Dictionary<string, Parameter> RawParameterDictionary { get; set; }
        public Dictionary<string, RawParameterGroup> RawParameterGroups { get; set; }
        public List<ParameterItem> ScannerParameters { get; set; }
        public List<ParameterItem> ConfigOptions { get; set; }
        public Dictionary<string, Parameter> ConfigOptionsDictionary { get; set; }
        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities { get; set; }
        public List<ProgrammingBarcodeType> SupportedProgrammingBarcodeTypes { get; set; }
        public ADFParaCat ADFParameterCat { get; set; }
        public DLParsingParaCat DLParsingParameterCat { get; set; }
        public void AddADFRules(ADFParaCat adf) { throw new NotImplementedException(); }
        public void AddDLParsingRules(DLParsingParaCat dlp) { throw new NotImplementedException(); }
        public ParameterGroup SearchScannerParaGroup(List<ParameterItem> items, string groupName) { throw new NotImplementedException(); }
        public ParameterGroup SearchScannerParaGroup(ParameterGroup group, string groupName) { throw new NotImplementedException(); }
    }

    public class ScannerFamily : System.IComparable
    {
        public ScannerFamily(string name) { }
        public string Name { get; set; }
        public List<ScannerPlugIn> ScannerPlugInList { get; set; }
        public int CompareTo(object obj) { throw new NotImplementedException(); }
    }

    public class ScannerPlugIn
    {
        public ScannerPlugIn(string family, string name) { }
        public string FullName { get; set; }
        public List<string> Models { get; set; }
        public ScannerPlugInVersion LatestPlugIn { get; set; }
        public ScannerPlugInVersion CompatiblePluginVersion { get; set; }
        public GlobalEnumerations.CompatiblePluginVersionStates CompatiblePluginVersionState { get; set; }
        public GlobalEnumerations.ScannerPluginStatuses Status { get; set; }
        public Dictionary<string, ScannerPlugInVersion> ScannerPlugInVersionList { get; set; }
        public void AddPluginVersion(ScannerPlugInVersion version) { throw new NotImplementedException(); }
    }

    public class ScannerPlugInVersion
    {
        public ScannerPlugInVersion() { }
        public bool IsAvailable { get; set; }
        public bool IsConnected { get; set; }
        public bool IsLatest { get; set; }
        public string Name { get; set; }
        public string Family { get; set; }
        public string PluginName { get; set; }
        public string PluginNameEx { get; set; }
        public string FullName { get; set; }
        public string FullNameEx { get; set; }
        public string Revision { get; set; }
        public int Build { get; set; }
        public string Firmware { get; set; }
        public string CombinedFirmware { get; set; }
        public string FirmwareDisplayName { get; set; }
        public Dictionary<string, string> FirmwareComponents { get; set; }
        public List<string> Models { get; set; }
        public object Type { get; set; }
        public int RSMVersion { get; set; }
        public string DownloadURL { get; set; }
        public long Size { get; set; }
        private object _Picture;
        /// <summary>
        /// Kept in an object field, so that the class loads where WPF does not.
        /// </summary>
        public BitmapSource Picture { get { return (BitmapSource)_Picture; } set { _Picture = value; } }
        public Dictionary<GlobalEnumerations.ScannerPluginFileTypes, string> FilePaths { get; set; }
        public GlobalEnumerations.FirmwareDownloadCapabilities FirmwareDownloadCapability { get; set; }
        public Version FirmwareDownloadDriverVersion { get; set; }
        public GlobalEnumerations.CompatiblePluginVersionStates CompatiblePluginState { get; set; }
        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities { get; set; }
        public static bool operator >=(ScannerPlugInVersion a, ScannerPlugInVersion b) { throw new NotImplementedException(); }
        public static bool operator <=(ScannerPlugInVersion a, ScannerPlugInVersion b) { throw new NotImplementedException(); }
    }

    public class ScannerModel
    {
        public ScannerModel(string baseModel, string model) { }
    }

    public class Capability
    {
        public string ID { get; set; }
        public IEnumerable Capabilities { get; set; }
        public IEnumerable Attributes { get; set; }
    }

    public class Attribute
    {
        public string ID { get; set; }
        public string Value { get; set; }
    }

    public class ProgrammingBarcodeType
    {
        public string BarcodeID { get; set; }
        public int MaxBarcodesPerPage { get; set; }
        public int MaxCharLength { get; set; }
        public int BarcodeHeight { get; set; }
        public int MILSize { get; set; }
    }
}
