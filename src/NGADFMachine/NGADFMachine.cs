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

namespace NGADFMachine
{
    public class ADFRuleLibrary
    {
        public static ADFRuleLibrary Instance { get; set; }
        public string GetNewADFRuleName(string name, List<ADFRule> masterRuleList) { throw new NotImplementedException(); }
    }

    public class ADFRuleLibraryLoadingFailedException : System.Exception
    {
    }

    public class ADFRuleMachine
    {
        public static ADFRuleMachine Instance { get; set; }
        public string ADFLibraryPath { get; set; }
        public string ADFCodecDefPath { get; set; }
        public ADFGlobalData InitialiseADF(string version) { throw new NotImplementedException(); }
        public ADFGlobalData InitialiseADF(string version, List<string> barcodeTypes, int actionBufferSizePerRule, int criteriaBufferSizePerRule, int dataBufferSize) { throw new NotImplementedException(); }
        public Dictionary<int, ADFRuleSet> GetADFRuleSets(string adfBuffer, ref ADFGlobalData globalData) { throw new NotImplementedException(); }
        public string GetADFBuffer(Dictionary<int, ADFRuleSet> ruleSets, GlobalEnumerations.ADFBufferType bufferType) { throw new NotImplementedException(); }
        public List<ADFRule> GetADFRuleLibrary() { throw new NotImplementedException(); }
        public bool SaveRuleToLibrary(List<ADFRule> rules) { throw new NotImplementedException(); }
        public void ExportToFile(List<ADFRule> rules, string filePath) { throw new NotImplementedException(); }
        public void ImportFromFile(string filePath, bool overwrite) { throw new NotImplementedException(); }
    }

}