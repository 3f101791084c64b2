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
    public class DLParsingGenderOption
    {
        public string Name { get; set; }
    }

    public class DLParsingGlobalData
    {
        public bool SupportDateFormats { get; set; }
        public bool SupportGenderOptions { get; set; }
    }

    public class DLParsingParaCat
    {
        public DLParsingParaCat(Parameter parameter645, DLParsingGlobalData globalData, double bufferSize) { }
        public DLParsingGlobalData GlobalData { get; set; }
        public List<DLParsingRule> Rules { get; set; }
        public bool IsSupported { get; set; }
        public bool IsDefault { get; set; }
        public string DataFormatDisplay { get; set; }
        public DLParsingGenderOption GenderOption { get; set; }
    }

    public class DLParsingRule
    {
        public string RuleName { get; set; }
    }
}
