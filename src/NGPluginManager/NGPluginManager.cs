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

namespace NGPluginManager
{
    public enum ExceptionType
    {
        PluginZipFileCorrupted,
        PluginNameStructFileConflict,
        PluginFileNonExist,
        PluginLicenseIncomplete,
        PluginMetadataConflict,
        PluginFTDIFileConflict,
        PluginIsForUpdateOnly
    }
    public class PluginManager
    {
        public static PluginManager GetPluginManager() { throw new NotImplementedException(); }
        public static PluginManager GetPluginManager(string pluginFolder, string tempFolder, string logFolder) { throw new NotImplementedException(); }
        public List<ScannerFamily> GetLocalPluginList() { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByModel(string model) { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByModels(string model, string secondaryModel) { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByModelFirmware(string model, string firmware) { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByFirmware(string firmware) { throw new NotImplementedException(); }
        public void FillCapabilities(ScannerPlugInVersion version) { throw new NotImplementedException(); }
        public Scanner GetScanner(ScannerPlugInVersion version) { throw new NotImplementedException(); }
        public List<ParameterItem> ReadParameters(XmlNodeList parameterNodes) { throw new NotImplementedException(); }
        public void ImportPlugin(string fileName, out string importedPluginName) { throw new NotImplementedException(); }
        public void ValidatePluginList() { throw new NotImplementedException(); }
        public void RefreshLocalPluginList() { throw new NotImplementedException(); }
    }

    public class PluginManagerException : System.Exception
    {
        public ExceptionType ID { get; set; }
    }

}