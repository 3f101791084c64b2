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

namespace NGSMSPackage
{
    public class SMSGlobalData
    {
        public bool IsSaved { get; set; }
        public string PluginFolder { get; set; }
        public bool EventOnPackageDownload { get; set; }
    }

    public class SMSPackage
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Notes { get; set; }
        public string Filename { get; set; }
        public string ExtractedFilePath { get; set; }
        public GlobalEnumerations.SMSPackageStates Status { get; set; }
        public SMSGlobalData GlobalData { get; set; }
        public List<SMSRule> Rules { get; set; }
        public ParameterValue ExecutionMode { get; set; }
        public bool EnableLogging { get; set; }
        public string LogPath { get; set; }
        public ParameterValue LogMethod { get; set; }
        public int LogFileSize { get; set; }
        public void AddNewRule(out SMSRule rule) { throw new NotImplementedException(); }
    }

    public class SMSPackageManager
    {
        public static SMSPackageManager GetManager(string smsDataDefinitionPath) { throw new NotImplementedException(); }
        public SMSPackage GetSMSPackage() { throw new NotImplementedException(); }
        public SMSPackage GetSMSPackage(string filePath) { throw new NotImplementedException(); }
        public GlobalEnumerations.IOReturnCodes SaveSMSPackage(SMSPackage package) { throw new NotImplementedException(); }
    }

    public class SMSRule
    {
        public int Id { get; set; }
        public string DeviceName { get; set; }
        public string PluginFullname { get; set; }
        public string PluginFilename { get; set; }
        public ScannerPlugInVersion Plugin { get; set; }
        public GlobalEnumerations.PluginStates PluginState { get; set; }
        public ParameterValue ManagementProtocol { get; set; }
        public bool EnableConfigureScanner { get; set; }
        public string ConfigFileSource { get; set; }
        public bool EnableFirmwareDownload { get; set; }
        public bool EnableLogging { get; set; }
        public bool EventOnServiceStart { get; set; }
        public bool EventOnScannerConnect { get; set; }
        public bool EventOnDateTime { get; set; }
        public DateTime OnDateTimeComplete { get; set; }
        public ParameterValue RecurrentPattern { get; set; }
        public SMSGlobalData GlobalData { get; set; }
    }

}